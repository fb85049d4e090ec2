/*
 * Processes the server's end-of-game result. It stores the response on the game model and updates
 * the player's streaks, game count and video ad state. It then stops the time bonus countdown and
 * sends analytics events. The end-game signal is dispatched last, after all these model updates.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using System;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
	public class EndGameResponseCommand : Command
	{
		[Inject]
		public EndGameResponse endGameResponse { get; set; }
		[Inject]
		public EndGameSignal endGameSignal { get; set; }
		[Inject]
		public GameModel gameModel { get; set; }
		[Inject]
		public ITimeBonusManager timeBonusManager { get; set; }
		[Inject]
		public IAnalyticsService analyticsService { get; set; }
		[Inject]
		public UserModel userModel { get; set; }
		[Inject]
		public SettingsModel settingsModel { get; set; }
		[Inject]
		public ZTrackHelper ZTrackHelper { get; set; }
		[Inject]
		public TournamentAnalytics TournamentAnalytics { get; set; }
		[Inject]
		public FirstUserAnalytics firstUserAnalytics { get; set; }
		[Inject]
		public VideoAdModel videoAdModel { get; set; }

		private const string FIRST_GAME_WIN = "FIRST_GAME_WIN";

		public override void Execute ()
		{
			gameModel.endGameResponse = endGameResponse;
			gameModel.tableJoinType = "rematch";

			// The opponent is copied only when one exists, so an earlier opponent otherwise stays
			// in place. The end-game popup reads this field.
			if (gameModel.Opponent != null)
				gameModel.previouslyPlayedOpponent = gameModel.Opponent;

			// The winner is compared as a string against the player's uid converted to text.
			bool playerWon = endGameResponse.winner.Equals (userModel.user.uid.ToString ());
			if (playerWon) {
				// The winning streak and daily win count grow only on non-tournament tables, while
				// the losing streak resets on any win.
				if (!gameModel.IsTournamentTable) {
					userModel.winningStreak++;
					DailyWinCounter.IncreaseDailyWinCount (gameModel.TableInfo.bet, DateTime.Today);
				}
				SendGameWinAnalyticsEvent ();
				userModel.losingStreak = 0;
			} else {
				userModel.winningStreak = 0;
				userModel.losingStreak++;
			}
			userModel.user.gameCount ++;
			videoAdModel.GameCompleted (playerWon);
			timeBonusManager.StopCountdown (endGameResponse.receiveTime);
			SendGameEndAnalyticsEvent ();
			SendAnalytics ();
			endGameSignal.Dispatch (endGameResponse);
		}

		private void SendAnalytics(){
			if(gameModel.IsTournamentTable)
				TournamentAnalytics.SendGameEndEvent (ZTrackHelper.GetEndGameReason (endGameResponse));
			ZTrackHelper.SendGameEndEvent (endGameResponse);
			firstUserAnalytics.SendEndGame (ZTrackHelper.GetEndGameReason (endGameResponse));
		}
	
		private void SendGameWinAnalyticsEvent(){
			// The first win only writes the PlayerPrefs key; each later win tracks the second-win
			// event.
			if (UnityEngine.PlayerPrefs.HasKey (FIRST_GAME_WIN))
				analyticsService.TrackEvent (AnalyticsConstants.ADJUST_SECOND_WIN);
			else
				UnityEngine.PlayerPrefs.SetInt (FIRST_GAME_WIN, 1);
		}

		private void SendGameEndAnalyticsEvent(){
			if(gameModel.IsTournamentTable)
				return;
			
			// Whether the first-game-end key exists decides which event goes out. This method does
			// not write that key.
			if(UnityEngine.PlayerPrefs.HasKey (AnalyticsConstants.ADJUST_FIRST_GAME_END))
				analyticsService.TrackEvent (AnalyticsConstants.ADJUST_SECOND_GAME_END);
			else
				analyticsService.TrackEvent (AnalyticsConstants.ADJUST_FIRST_GAME_END);
		}
	}
}
