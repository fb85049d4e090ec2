/*
 * Video-ad settings from the server, one section per placement. The lobby-button section also runs
 * a client-side stepped reward timer: current_step is 1-based, RewardClaimed advances it,
 * ResetEvent restarts it, and both stamp local times.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class VideoData
	{
		public VideoAdData			data;
	}

	[Serializable]
	public class VideoAdData
	{
		public VideoAdDailyBonus				daily_bonus;
		public VideoAdLogin				        login;
		public VideoAdLobbyButton				lobby_button;
		public VideoAdDailyWin				    lobby_after_win;
		public VideoAdInsufficientChips			lobby_after_lost_chips;
		public VideoAdLevelUp					level_up;
	}

	[Serializable]
	public class VideoAdLevelUp
	{
		public bool		show;
		public int      bonus_percent;
	}

	[Serializable]
	public class VideoAdDailyBonus
	{
		public bool			show;
		public bool      	should_insist_ad;
		public int      	bonus_percent;
	}

	[Serializable]
	public class VideoAdLogin
	{
		public bool			show;
		public bool    		first_show;
		public int      	cycle_count;
		public int      	trigger_type;
	}

	[Serializable]
	public class VideoAdInsufficientChips
	{
		public bool			show;
		public int      	max_watch_limit;
		public int      	watch_count;
		public int      	threshold;
		public long       	bonus;
	}

	[Serializable]
	public class VideoAdDailyWin
	{
		public bool     	show;
		public int      	bonus_percent;
		public int      	win_game_count;
		public int      	max_watch_limit;
		public int      	watch_count;
		public long       	max_bet;
	}


	[Serializable]
	public class VideoAdLobbyButton
	{
		[Serializable]
		public class Reward
		{
			const string gems = "gems";
			public string	type;
			public long       amount;

			/// <summary>
			/// Exact, case-sensitive match with the lowercase gems value; a null or empty type is
			/// not a gem.
			/// </summary>
			public bool IsGem
			{
				get
				{
					return !string.IsNullOrEmpty(type) && type.Equals(gems);
				}
			}
		}

		[Serializable]
		public class Step
		{
			public int    duration;
			public Reward   reward;
		}

		public bool         show;
		public bool         is_completed;
		public long         remaining_time_to_next_step;
		public long         remaining_time_to_reset;
		public int			current_step;
		public int			total_duration;
		public Step[] 		steps;

		/// <summary>
		/// Local clock times, set in the constructor and updated by the step methods below.
		/// </summary>
		public DateTime		stepStartTime;
		public DateTime     receiveTime;

		public VideoAdLobbyButton()
		{
			stepStartTime = receiveTime = DateTime.Now;
		}

		public Step GetCurrentStep()
		{
			// Step 1 reads steps[0]; a current_step of 0 or less, or past the end, gives null.
			// steps must be non-null.
			return current_step - 1 < steps.Length && current_step -1 >= 0 ? steps[current_step - 1] : null;
		}

		public Step GetPreviousStep()
		{
			// The step before the current one; null when current_step is below 2 or above
			// steps.Length + 1.
			return current_step - 2 < steps.Length && current_step -2 >= 0 ? steps[current_step - 2] : null;
		}

		public void RewardClaimed()
		{
			// If a step is still left, its countdown restarts; past the last step the event is
			// completed. With 3 steps, moving from step 3 to step 4 completes it.
			current_step++;

			if (current_step - 1 < steps.Length)
			{
				remaining_time_to_next_step = steps[current_step - 1].duration;
				stepStartTime = DateTime.Now;
			}
			else
			{
				is_completed = true;
			}
		}

		public void ResetEvent(int overtime)
		{
			// Returns to step 1; with no steps, remaining_time_to_next_step keeps its old value.
			// The reset timer becomes total_duration plus overtime, so 3600 + 30 gives 3630.
			current_step = 1;
			is_completed = false;
			if (current_step - 1 < steps.Length)
			{
				remaining_time_to_next_step = steps[current_step - 1].duration;

			}

			remaining_time_to_reset = total_duration + overtime;
			stepStartTime = receiveTime = DateTime.Now;
		}
	}
}
