/*
 * Applies the server's answer to a leave-table request. Error code 2 asks the player to confirm
 * again and resends a plain LeaveTableRequest on Yes. Any other code performs the local leave:
 * end-game analytics when a game was cut short, streak and per-table resets, the model reset, the
 * leave sound and notifications. LeaveTableSignal, carrying the response, is dispatched last for
 * other listeners.
 */
using strange.extensions.command.impl;

using net.fendenor.ginrummy.signals;

using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.network;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy
{
    public class LeaveTableResponseCommand : Command
    {
        [Inject]
        public LeaveTableResponse leaveTableResponse { get; set; }

        [Inject]
        public LeaveTableSignal leaveTableSignal { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }
        
        [Inject]
        public ITimeBonusManager timeBonusManager { get; set; }
        
        [Inject]
        public IAudioManager audioManager { get; set; }
        
        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public ZTrackHelper ZTrackHelper { get; set; }

        [Inject]
        public TournamentAnalytics TournamentAnalytics { get; set; }

        [Inject]
        public FirstUserAnalytics firstUserAnalytics { get; set; }

        [Inject]
        public VideoAdModel videoAdModel { get; set; }

        public LeaveTableResponseCommand() { }

        public override void Execute() {
            if (leaveTableResponse.error_code == 2) {
                PresentConfirmPopup();
            } else {
                LeaveTable();
            }
        }

        private void LeaveTable() {
            // Analytics fire only when a game was running and no end-game response had arrived.
            // Tournament tables also send the tournament end event with the same end reason.
            bool sendEndGameAnalytics = gameModel.IsGameInProgress() && gameModel.endGameResponse == null;
            if (sendEndGameAnalytics) {
                ZTrackHelper.SendGameEndEvent(leaveTableResponse);
                if (gameModel.IsTournamentTable)
                {
                    TournamentAnalytics.SendGameEndEvent(ZTrackHelper.GetEndGameReason(leaveTableResponse));
                }
                firstUserAnalytics.SendEndGame(ZTrackHelper.GetEndGameReason(leaveTableResponse));
            }

            // Leaving after a game started here without an end-game result counts against the
            // player. The win streak drops to 0, the losing streak grows by one (2 becomes 3), and
            // the video ad model gets GameCompleted(false).
            if (gameModel.AnyGameStartedInThisTable() && (gameModel.endGameResponse == null))
            {
                userModel.winningStreak = 0;
                userModel.losingStreak += 1;
                videoAdModel.GameCompleted(false);
            }
            gameModel.gameStartedInThisTable = -1;
            gameModel.chatMessageReceived = false;
			gameModel.DidOpponentRecoverWinStreak = false;

            // Evaluated before the model is reset below, so it reads the table as it was when the
            // response arrived.
            bool isPrivateOwnerNotPlayed = gameModel.TableInfo != null && gameModel.TableInfo.isPrivate && userModel.user.position != 0 && gameModel.Opponent == null;
            // The model is kept when the response reports noChips and on tournament tables.
            if (!leaveTableResponse.noChips && !gameModel.IsTournamentTable)
            {
                gameModel.Reset();
            }

            timeBonusManager.StopCountdown(leaveTableResponse.receiveTime);
            // The leave sound is skipped only for tournament tables whose game ended with a score.
            if(!gameModel.IsTournamentTable || !gameModel.GameEndedWithScore())
            {
                audioManager.PlaySfx("Leave table", true);
            }

            if (gameModel.Player != null) {
                notificationManager.RemoveAllNotifications();
            }
            // The private-table closing notice is never shown on tournament tables.
            if (isPrivateOwnerNotPlayed && !gameModel.IsTournamentTable) {
                Notification n = new Notification();
                n.id = Notification.NotificationId.Default;
                n.message = "The owner has left, and the private table has closed.";
                notificationManager.ShowNotification(n);
            }

            leaveTableSignal.Dispatch(leaveTableResponse);
        }

        /// <summary>
        /// Shown for error code 2. Yes sends a new LeaveTableRequest straight through the network
        /// service, without the timer, listener or gameStatus that LeaveTableRequestCommand adds,
        /// and no No action is set here.
        /// </summary>
        private void PresentConfirmPopup() {
            ConfirmPopup confirmPopup = popupManager.GetConfirmPopup();
            confirmPopup.headerText.text = "LEAVE THE GAME";
            confirmPopup.infoText.text = "Game just started on server side, are you sure you want to leave the game?";
            confirmPopup.noButtonText.text = "NO";
            confirmPopup.yesButtonText.text = "YES";
            confirmPopup.yesButtonAction = () => networkService.Send(new LeaveTableRequest());
            confirmPopup.Priority = PopupPriorty.ShowImmediately;
            confirmPopup.Present();
        }
    }
}
