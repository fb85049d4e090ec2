/*
 * Decides whether to show the game-start popup for the current table and fills it from the game
 * and user models. Show runs a chain of early exits, so nothing is shown for a game in progress, a
 * reconnected game, an active tutorial or a tournament table. On a private table with no opponent
 * yet, a user not at position 0 leaves the table instead. The user at position 0 asks for the
 * invitable-user list and still gets the popup.
 */
namespace net.fendenor.ginrummy
{
    using net.fendenor.ginrummy.signals;
    using strange.extensions.command.impl;

    using UnityEngine;

    public class ShowGameStartPopupCommand : Command
    {
        #region Inject

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }

        [Inject]
        public InvitableUserListRequestSignal invitableUserListRequestSignal { get; set; }

        #endregion

        #region implemented abstract members of Command

        public override void Execute()
        {
            Show();
        }

        #endregion

        private void Show()
        {
            if (this.gameModel.IsGameInProgress())
            {
                return;
            }

            if (this.gameModel.reconnectedGame)
            {
                return;
            }

            if (this.gameModel.isTutorialActive)
            {
                return;
            }

            if (this.gameModel.IsTournamentTable)
            {
                return;
            }

            // The leave request ends the command here, so no popup is prepared for a user who is
            // leaving the table.
            if (this.gameModel.TableInfo.isPrivate && this.userModel.user.position != 0 && this.gameModel.Opponent == null)
            {
                leaveTableRequestSignal.Dispatch();
                return;
            }

            if (this.gameModel.TableInfo.isPrivate && this.gameModel.Opponent == null)
            {
                invitableUserListRequestSignal.Dispatch();
            }

            // An already open popup is updated in place. Present is only called for a newly
            // fetched one, so the same popup is not presented twice.
            var gameStartPopup = popupManager.GetActiveGameStartPopup();
            bool isActive = true;
            if (gameStartPopup == null)
            {
                isActive = false;
                gameStartPopup = popupManager.GetGameStartPopup();
            }

            gameStartPopup.Priority = PopupPriorty.ShowImmediately;
            gameStartPopup.LeftUser = this.userModel.user;
            gameStartPopup.RightUser = this.gameModel.Opponent;
            gameStartPopup.UpdateTableInfo(this.gameModel);

            if (!isActive)
            {
                gameStartPopup.Present();
            }
        }
    }
}
