/*
 * Applies a turn change from the server to the game model and passes the response on through the
 * turn-change signal. On the user's own turn it may first raise a countdown notification. The
 * notification is shown only when something covers the table: an open popup, a visible help view,
 * or an inbox, coin-shop, chest or chest-info scene on top.
 */
namespace net.fendenor.ginrummy
{
    using net.fendenor.ginrummy.director;
    using net.fendenor.ginrummy.signals;
    using strange.extensions.command.impl;
    using UnityEngine;

    public class TurnChangeResponseCommand : Command
    {
        private const string yourTurnNotificationMessage = "It's your turn and {0} seconds to play.";

        #region Injected members
        [Inject]
        public TurnChangeResponse turnChangeResponse { get; set; }

        [Inject]
        public TurnChangeSignal turnChangeSignal { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        #endregion

        #region implemented abstract members of Command

        public override void Execute()
        {
            gameModel.deck = turnChangeResponse.desktop;
            gameModel.turnInfo = turnChangeResponse.turnInfo;

            // It is the user's turn when the current player id in the response equals the user's
            // uid.
            bool isMyTurn = (turnChangeResponse.turnInfo.currentPlayerId == userModel.user.uid);

            if (isMyTurn && ShouldShowYourTurnNotification())
            {
                ShowYourTurnNotification(turnChangeResponse.turnInfo.remainingSeconds); 
            }

            turnChangeSignal.Dispatch(turnChangeResponse);
        }

        private void ShowYourTurnNotification(int remainingSeconds)
        {
            Notification notification = new Notification();
            notification.id = Notification.NotificationId.YourTurn;
            notification.message = string.Format(yourTurnNotificationMessage, remainingSeconds);
            notification.timeout = remainingSeconds;
            // Each countdown tick rewrites the notification text with the remaining time, so a
            // 30-second turn starts at "30 seconds" and counts down from there.
            notification.countdownAction = (int remainingTime) =>
            {
                notificationManager.notificationView.infoText.text = string.Format(yourTurnNotificationMessage, remainingTime);
            };
            notificationManager.ShowNotification(notification);
        }

        /// <summary>
        /// Returns true as soon as one covering case is found, checking popups first and scenes
        /// last, and returns false when none applies.
        /// </summary>
        private bool ShouldShowYourTurnNotification()
        {
            if (popupManager.ActivePopupCount > 0)
            {
                return true;
            }

            GameObject helpCanvas = GameObject.FindWithTag("HelpCanvas");

            if (helpCanvas != null && helpCanvas.GetComponent<HelpView>().IsVisible())
            {
                return true;
            }

            SceneMeta.Type topScene = GinCamera.GetTopScene();

            if (PeakDirectorExtension.IsInbox(topScene) || PeakDirectorExtension.IsBuyCoins(topScene) ||
                    PeakDirectorExtension.IsChest(topScene) || PeakDirectorExtension.IsChestInfo(topScene))
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
