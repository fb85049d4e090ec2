/*
 * Shows the end-of-game popup on non-tournament tables. The grey button leaves the table and the
 * green one opens the game-start popup. The table's game start time is shifted so the next game is
 * counted from when this popup's timeout ends.
 */
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using System;

namespace net.fendenor.ginrummy
{
	public class DisplayGameEndPopupCommand : Command
	{
		private const int popupDisplayDuration = 5;

		[Inject]
		public GameModel gameModel { get; set; }
		[Inject]
		public UserModel UserModel{ get; set; }
		[Inject]
		public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }
		[Inject]
		public ShowGameStartPopupSignal showGameStartPopupSignal { get; set; }
		[Inject]
		public IPopupManager popupManager { get; set; }


		public override void Execute()
		{
			if(gameModel.IsTournamentTable)
			{
				return;
			}
			ShowGameEndPopup();
		}

		private void ShowGameEndPopup() {
			// Example: a reply received 2 s ago with nextGameTime 20 puts the next game 17 s from
			// now. Minus the 5 s popup duration, gameStartTime becomes 12.
			DateTime nextGameDate = gameModel.endGameResponse.receiveTime.AddSeconds(gameModel.endGameResponse.nextGameTime-1);
			gameModel.TableInfo.gameStartTime = (((int)(nextGameDate - DateTime.Now).TotalSeconds) - popupDisplayDuration);

			var popup = popupManager.GetGameEndPopup ();
			// A round-finish response means the game was played out. Without one the opponent
			// left, and the player's score is set from the table's game type value.
			if (gameModel.roundFinishResponse != null)
				popup.GamePlayed (gameModel.endGameResponse, this.UserModel, gameModel, gameModel.previouslyPlayedOpponent.name.ToUpper());
			else {
				popup.OpponentLeft (gameModel, gameModel.previouslyPlayedOpponent.name.ToUpper());
				gameModel.Player.score = (uint)Table.GetGameType (gameModel.TableInfo.gameType);
			}
			popup.LeftUser = gameModel.Player;
			popup.RightUser = gameModel.previouslyPlayedOpponent;

			popup.timeout = popupDisplayDuration;
			popup.greyButtonAction = () =>
			{
				this.leaveTableRequestSignal.Dispatch();
			};
			popup.greenButtonAction = () =>
			{
				this.showGameStartPopupSignal.Dispatch();
			};
			popup.Present();
		}
	}
}
