/*
 * Sends tournament analytics and keeps a periodic ping running while a tournament screen or a
 * tournament game table is shown. Each public Send method builds a Taxonomy from TournamentModel
 * and UserModel. This is usually the displayed step, a phylum label, an event detail, remaining
 * lives and the user's chips, gems and level. It sends the Taxonomy with the tournament id and,
 * once joined, the user tournament id. Scene callbacks start and stop a coroutine that pings every
 * 30 seconds. All formatting helpers share one StringBuilder: arguments are evaluated left to
 * right, and each helper returns its string before the next one clears the builder.
 */
namespace Wellezo.GinRummyPlus.Analytics
{
	using MovementEffects;
	using net.fendenor.ginrummy;
	using net.fendenor.ginrummy.director;
	using net.fendenor.ginrummy.tournament;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;
	using Wellezo.Core.Util;
	using Wellezo.Dravalin.Services.Track;

	public class TournamentAnalytics : SceneListener
	{
		/// <summary>
		/// Handle of the running ping loop; the default value means no loop is running.
		/// </summary>
		private CoroutineHandle tournamentPingHandle;

		/// <summary>
		/// Which lives offer was shown; GetPurchaseString maps each value to its tracking label.
		/// </summary>
		public enum LivePurchaseType
		{
			Single,
			Double,
			RewardedAd,
		}

		public const string LivesPurchaseUserClosed		= "user_closed";
		public const string LivesPurchaseTimeout		= "time_out";
		public const string LivesPurchasePurchaseFail	= "purchase_fail";
		public const string LivesPurchaseAdNotLoaded	= "ad_not_loaded";

		private const string GameEndPhylum  						= "game_end";
		private const string GameStartPhylum 						= "game_start";
		private const string GameStartCancelButtonPhylum 			= "game_start_cancel_button";
		private const string GameStartButtonPhylum  				= "game_start_button";
		private const string JoinSuccessPhylum						= "join_success";
		private const string JoinFailPhylum							= "join_fail";
		private const string JoinClickPhylum						= "join_click";
		private const string LivesPurchaseScreenPhylum  			= "lives_purchase_screen";
		private const string LivesPurchaseButtonPhylum				= "lives_purchase_button";
		private const string LivesPurchaseSuccessPhylum  			= "lives_purchase_success";
		private const string LivesPurchaseNotSuccessPhylum			= "lives_purchase_not_success";
		private const string GiftWinPhylum							= "gift_win";
		private const string WinPhylum 								= "win";
		private const string LosePhylum 							= "lose";
		private const string PingPhylum 							= "ping";

		private const string Delimiter = ":";
		private const string ErrorString = "-";

		private readonly StringBuilder StringBuilder = new StringBuilder();

		/// <summary>
		/// Seconds between pings sent by SendCCUEvent.
		/// </summary>
		private const int pingInterval = 30;
		/// <summary>
		/// Price, currency and count from the last lives purchase button press, reused by the
		/// success event; empty until the first press.
		/// </summary>
		private string lifePurchaseDetails = string.Empty;

		public TournamentAnalytics()
		{
		}

		[Inject]
		public TournamentModel TournamentModel { get; set; }

		[Inject]
		public IZTrackManager ZTrackManager { get; set; }

		[Inject]
		public UserModel UserModel { get; set; }

        [Inject]
        public GameModel GameModel { get; set; }

        /// <summary>
        /// Runs after injection, so the injected models are set before this listener registers for
        /// game scenes and the tournament scene.
        /// </summary>
        [PostConstruct]
		public void PostConstruct()
		{
			this.GameSceneRegister();
			this.Register(SceneMeta.Type.TOURNAMENT);
		}

		public void SendJoinClickEvent()
		{
			// Sent without a user tournament id; the detail fields are the win type and the
			// tournament's start and end dates.
			Taxonomy taxonomy = new Taxonomy(string.Empty, JoinClickPhylum, GetGameWinType(), GetStartEndDateFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, string.Empty);
		}

		public void SendJoinFailEvent(int errorCode)
		{
			Taxonomy taxonomy = new Taxonomy(string.Empty, JoinFailPhylum, string.Empty, GetErrorText(errorCode), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, string.Empty);
		}

		public void SendJoinSuccessEvent()
		{
			Taxonomy taxonomy = new Taxonomy(string.Empty, JoinSuccessPhylum, GetCostFormatted(), GetRewardFormatted(), GetChipGemLevelFormatted());
			// From here on events carry the user tournament id. The detail fields are the entry
			// cost and the reward, each formatted as amount:currency.
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendGameStartButtonEvent()
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), GameStartButtonPhylum, string.Empty, GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendGameStartCancelButtonEvent(float timeSinceSearchStarted)
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), GameStartCancelButtonPhylum, timeSinceSearchStarted.ToStringInvariant(), GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendGameStartEvent(float timeSinceSearchStarted)
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), GameStartPhylum, timeSinceSearchStarted.ToStringInvariant(), GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendGameEndEvent(string result)
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), GameEndPhylum, result, GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendLivesPurchaseScreenEvent(LivePurchaseType purchaseType)
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), LivesPurchaseScreenPhylum, GetPurchaseString(purchaseType), GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		/// <summary>
		/// Any value outside the three cases falls through to the "-" error string.
		/// </summary>
		private static string GetPurchaseString(LivePurchaseType purchaseType)
		{
			switch (purchaseType)
			{
				case LivePurchaseType.Single:
					return "single_choice";
				case LivePurchaseType.Double:
					return "double_choice";
				case LivePurchaseType.RewardedAd:
					return "with_rewarded_video";
				default:
					return ErrorString;
			}
		}

		public void SendLivesPurchaseButtonEvent(long price, string currency, int count)
		{
			// Stored so SendLivesPurchaseSuccessEvent reports the same details; price 20, currency
			// "gems" and count 3 give "20:gems:3".
			lifePurchaseDetails = GetCostCurrencyAndLivesCountFormatted(price, currency, count);
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), LivesPurchaseButtonPhylum, lifePurchaseDetails, GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendLivesPurchaseSuccessEvent()
		{
			// Reports the details from the most recent button press, or an empty string if there
			// has been none since construction.
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), LivesPurchaseSuccessPhylum, lifePurchaseDetails, GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendLivesPurchaseNotSuccessEvent(string reason)
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), LivesPurchaseNotSuccessPhylum, reason, GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendGiftWinEvent(string gift)
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), GiftWinPhylum, GetTimePassedAndRewardFormatted(gift), GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendWinEvent()
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), WinPhylum, GetRewardFormatted(), GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		public void SendLoseEvent()
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), LosePhylum, string.Empty, GetTotalLossAndRemainingLivesFormatted(), GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		private void SendPingEvent()
		{
			Taxonomy taxonomy = new Taxonomy(GetTournamentStep(), PingPhylum, string.Empty, string.Empty, GetChipGemLevelFormatted());
			ZTrackManager.SendTournamentEvent(GetTournamentId(), taxonomy, GetUserTournamentId());
		}

		/// <summary>
		/// Stopping first keeps at most one ping loop alive, even if SceneShown fires twice with no
		/// unload in between.
		/// </summary>
		private void StartTournamentCCUEvent()
		{
			StopTournamentCCUEvent();

			tournamentPingHandle = Timing.RunCoroutine(SendCCUEvent());
		}

		private void StopTournamentCCUEvent()
		{
			// Nothing to kill when no loop is running. The handle is reset after killing, so a
			// second stop does nothing.
			if (tournamentPingHandle == default(CoroutineHandle))
			{
				return;
			}

			Timing.KillCoroutines(tournamentPingHandle);
			tournamentPingHandle = default(CoroutineHandle);
		}

		/// <summary>
		/// Sends a ping at once, then every pingInterval seconds; the loop runs until the coroutine
		/// is killed.
		/// </summary>
		private IEnumerator<float> SendCCUEvent()
		{
			while (true)
			{
				SendPingEvent();
				yield return Timing.WaitForSeconds(pingInterval);
			}
		}

		/// <summary>
		/// A game scene starts the ping only on a tournament table; the tournament scene always
		/// starts it. Because each start stops the previous loop first, moving between them
		/// restarts the ping instead of adding a second one.
		/// </summary>
		public void SceneShown(SceneMeta.Type type)
		{
			if (type.IsGame() && GameModel.IsTournamentTable)
			{
                StartTournamentCCUEvent();
			}
            else if (type.IsTournament())
			{
				StartTournamentCCUEvent();
			}
		}

		/// <summary>
		/// Unloading any game scene stops the ping, whether or not it was a tournament table, and
		/// so does unloading the tournament scene.
		/// </summary>
		public void SceneUnloading(SceneMeta.Type type)
		{
			if (type.IsGame())
			{
				StopTournamentCCUEvent();
			}
			else if (type.IsTournament())
			{
				StopTournamentCCUEvent();
			}
		}

		public void SceneLoading(SceneMeta.Type type)
		{
		}

		public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
		{
		}

		public void SceneUnloaded(SceneMeta.Type type)
		{
		}

		private string GetCostCurrencyAndLivesCountFormatted(long price, string currency, int count)
		{
			StringBuilder.Length = 0;
			StringBuilder.Append(price).Append(Delimiter).Append(currency).Append(Delimiter).Append(count);
			return StringBuilder.ToString();
		}

		/// <summary>
		/// The text holds only the remaining lives count, so 2 lives give "2".
		/// </summary>
		private string GetTotalLossAndRemainingLivesFormatted()
		{
			StringBuilder.Length = 0;
			StringBuilder.Append(GetRemainingLives());
			return StringBuilder.ToString();
		}

		private string GetCostFormatted()
		{
			StringBuilder.Length = 0;
			StringBuilder.Append(TournamentModel.StartingAmount).Append(Delimiter).Append(TournamentModel.StartingCurrency);
			return StringBuilder.ToString();
		}

		private string GetRewardFormatted()
		{
			StringBuilder.Length = 0;
			StringBuilder.Append(TournamentModel.AmountToEarn).Append(Delimiter).Append(TournamentModel.CurrencyToEarn);
			return StringBuilder.ToString();
		}

		private string GetErrorText(int errorCode)
		{
			return TournamentError.GetErrorText(errorCode);
		}

		/// <summary>
		/// Both timestamps are converted to DateTime and printed with the current culture's default
		/// DateTime format.
		/// </summary>
		private string GetStartEndDateFormatted()
		{
			StringBuilder.Length = 0;
			System.DateTime dtStart = TimeUtil.TimestampToDateTime(TournamentModel.TournamentStartDate);
			System.DateTime dtEnd = TimeUtil.TimestampToDateTime(TournamentModel.TournamentEndDate);
			StringBuilder.AppendFormat("{0} - {1}]", dtStart, dtEnd);

			return StringBuilder.ToString();
		}

		private string GetTimePassedAndRewardFormatted(string reward)
		{
			StringBuilder.Length = 0;
			// Minutes since the user joined, followed by the reward; 45 minutes and "gift" give
			// "45:gift".
			string timePassed = MinutePassedToString(TimeUtil.TimestampToDateTime(TournamentModel.TournamentJoinDate));
			StringBuilder.AppendFormat("{1}{0}{2}", Delimiter, timePassed, reward);
			return StringBuilder.ToString();
		}

		private string MinutePassedToString(System.DateTime timePassed)
		{
			// Math.Round rounds halves to even by default, so 12.5 minutes prints as "12" and 13.5
			// as "14".
			return System.Math.Round((TimeUtil.CurrentDateTime() - timePassed).TotalMinutes).ToStringInvariant();
		}

		private string GetGameWinType()
		{
			return TournamentModel.GameWinType;
		}

		private int GetRemainingLives()
		{
			return TournamentModel.RemainingLives;
		}

		private string GetTournamentStep()
		{
			// Reported as one more than the model's CurrentStep, so step 0 is sent as "1".
			int currentStep = TournamentModel.CurrentStep + 1;
			return currentStep.ToString();
		}

		private int GetTournamentId()
		{
			return TournamentModel.TournamentId;
		}

		private string GetUserTournamentId()
		{
			return TournamentModel.UserTournamentId.ToString();
		}

		private string GetChipGemLevelFormatted()
		{
			// Defaults to "-" when no user is loaded, unlike the quest helper's empty string.
			// Otherwise chips, gems and level are joined by colons.
			string value = "-";

			if (UserModel.user != null)
			{
				StringBuilder.Length = 0;
				value = StringBuilder.AppendFormat("{1}{0}{2}{0}{3}", Delimiter, UserModel.user.chips, UserModel.user.gems, UserModel.user.level).ToString();
			}

			return value;
		}
	}
}
