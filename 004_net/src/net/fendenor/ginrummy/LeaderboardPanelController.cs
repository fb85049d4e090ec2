/*
 * Bottom panel with three leaderboard tabs (top 25, friends and daily) plus a countdown for the
 * daily board. The header, text and content arrays are indexed in LeaderboardType order, so each
 * needs entries 0 to 2 in that order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class LeaderboardPanelController : AbstractBottomPanel
	{
	    public enum LeaderboardType
	    {
	        Top25,
	        Friend,
	        Daily
	    }

		[SerializeField] private GameObject[] passiveHeaders;

		[SerializeField] private GameObject[] activeHeaders;

		[SerializeField] private TabTitleText[] headerTexts;

		[SerializeField] private FriendsTab[] content;

		[SerializeField] private DailyLeaderboardTimer dailyLeaderboardTimer;
		[SerializeField] private LeaderboardGuestPlaceholder guestPlaceholder;

		/// <summary>
		/// Only the integer overload, used by UI buttons, plays the tab-change sound.
		/// </summary>
		public void SelectTab(int tabType)
		{
			SelectTab((LeaderboardType)tabType);
			audioManager.PlaySfx("Leaderboard Tab Change");
		}

        public void SelectTab(LeaderboardType leaderboardType)
		{
			// The fixed count of 3 matches the three LeaderboardType values; the chosen index is
			// activated and the other two are set passive.
			for (int i = 0; i < 3; i++)
			{
				if (i == (int)leaderboardType)
				{
					passiveHeaders[i].SetActive(false);
					activeHeaders[i].SetActive(true);
					content[i].gameObject.SetActive(true);
					headerTexts[i].Activate();
				}
				else
				{
					passiveHeaders[i].SetActive(true);
					activeHeaders[i].SetActive(false);
					content[i].gameObject.SetActive(false);
					headerTexts[i].Deactivate();
				}
			}
		}

		public void SetContent(List<Friend> top25, List<Friend> friends, List<Friend> daily)
		{
			content[0].SetUsers(FriendTabType.LeaderboardTop25, top25);
			content[1].SetUsers(FriendTabType.LeaderboardFriend, friends);
			content[2].SetUsers(FriendTabType.LeaderboardDaily, daily);
			// Supplying content hides the guest placeholder; SetFriendsLeaderboardEmptyContent
			// shows it again.
			guestPlaceholder.gameObject.SetActive(false);
		}
	
		public void SetFriendsLeaderboardEmptyContent()
		{
			guestPlaceholder.gameObject.SetActive(true);
		}

	    public void StartDailyLeaderboardCountdownTimer(long remainingTime)
	    {
	        dailyLeaderboardTimer.StartCountDown(remainingTime);
	    }
	}
}
