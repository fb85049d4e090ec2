/*
 * Reacts to a lost socket by doing nothing, showing a message or reconnecting. Execute checks its
 * cases in order: a closed socket, no user, or a login that is absent or still running stops it. A
 * reconnect already under way only shows the recovery notification. A second-connection login
 * failure asks the user before reconnecting. A server restart due within eight seconds either way
 * shows a waiting popup whose dismissal reconnects, and anything else reconnects at once.
 * DispatchReconnectSignal marks the login status as reconnecting first, which sends later
 * disconnects to the notification-only branch.
 */
namespace net.fendenor.ginrummy
{
    using System;
    using net.fendenor.gaminglib.logger;
    using net.fendenor.gaminglib.network;
    using net.fendenor.ginrummy.signals;
    using strange.extensions.command.impl;
    using strange.extensions.signal.impl;
    using UnityEngine;

    public class SocketDisconnectedCommand : Command
    {
        #region Injected members

        [Inject]
        public SocketState socketState { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public StartReconnectSignal reconnectSignal { get; set; }

        [Inject]
        public StartReconnectWithLoginDataSignal reconnectWithLoginDataSignal { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        #endregion

        #region implemented abstract members of Command

        public override void Execute()
        {
            if (socketState == SocketState.Closed || userModel.user == null)
            {
                return;
            }

            if (appModel.loginStatus == LoginState.NOT_LOGGED_IN)
            {
                return;
            }

            if (appModel.loginStatus == LoginState.LOGIN_INPROGRESS)
            {
                return;
            }

            if (appModel.loginStatus == LoginState.RECONNECT_INPROGRESS)
            {
                ShowNotification();
                return;
            }

            // The flag is cleared before the popup is shown. If this state repeats while the flag
            // is already false, it falls through to the restart check and the automatic reconnect.
            if (socketState == SocketState.LoginFailedSecondConnection && userModel.isUserSecondConnection)
            {
                userModel.isUserSecondConnection = false;
                ShowSecondConnectionPopup();
                return;
            }

            // Worked example: a restart 3 seconds away passes the window (-8 < 3 < 8) and the
            // popup waits 3 + 8 = 11 seconds, while a restart 5 seconds past gives 3 seconds. With
            // no stored restart time the result is int.MaxValue and the window is never entered.
            int remainingSeconds = RemainingTimeForServerRestart();
            const int waitRange = 8;
            const int extraWaitSeconds = 8;

            if (remainingSeconds > -waitRange && remainingSeconds < waitRange)
            {
                ShowWaitForServerRestartPopup(remainingSeconds + extraWaitSeconds);
                return;
            }

            ReconnectAutomatically();
        }
        #endregion

        private void ReconnectAutomatically()
        {
            logger.I("Try to reconnect automatically.");
            var passedTime = DateTime.Now - appModel.loginDataReceiveDate;

            // The state that says login completed but its answer was not received picks the
            // login-data reconnect signal. Every other state uses the plain reconnect signal.
            if (socketState == SocketState.LoginCompleteButNotReceived)
            {
                DispatchReconnectSignal(reconnectWithLoginDataSignal);
            }
            else
            {
                DispatchReconnectSignal(reconnectSignal);
            }
        }

        /// <summary>
        /// Reads the stored restart time as seconds since DateTime.MinValue and subtracts the
        /// current local time in the same unit. The result is the number of seconds until the
        /// restart, negative once it has passed.
        /// </summary>
        private int RemainingTimeForServerRestart()
        {
            if (!PlayerPrefs.HasKey("ServerRestartTime"))
            {
                return int.MaxValue;
            }

            double serverRestartTime = 0;
            string stringValue = PlayerPrefs.GetString("ServerRestartTime");
            double.TryParse(stringValue, out serverRestartTime);
            double nowInSeconds = DateTime.Now.Subtract(DateTime.MinValue).TotalSeconds;

            return (int)(serverRestartTime - nowInSeconds);
        }

        private void DispatchReconnectSignal(Signal<LoginType> rSignal)
        {
            appModel.loginStatus = LoginState.RECONNECT_INPROGRESS;
            // The login type comes from the user: guests reconnect as GUEST, everyone else as
            // FACEBOOK.
            rSignal.Dispatch(userModel.user.IsGuest ? LoginType.GUEST : LoginType.FACEBOOK);

            if (gameModel.IsGameInProgress() && gameModel.IsMyTurn())
            {
                ShowNotification();
            }
        }

        private void ShowNotification()
        {
            notificationManager.ShowNotification("Recovering your connection !!!", 2, Notification.NotificationId.Default);
        }


        private void ShowSecondConnectionPopup()
        {
            InfoPopup popup = this.popupManager.GetInfoPopup();
            if (popup == null)
            {
                return;
            }

            popup.Priority = PopupPriorty.ShowImmediately;
            popup.headerText.text = "LOG OUT";
            popup.infoText.text = "You have been successfully logged in on another device or browser.";
            popup.SetButtonText("<size=70>LOG IN HERE</size>");

            // Pressing the button reconnects through the plain reconnect signal, never the
            // login-data variant.
            popup.defaultAction = () =>
            {
                DispatchReconnectSignal(this.reconnectSignal);
            };

            popup.Present();
        }

        private void ShowWaitForServerRestartPopup(int duration)
        {
            logger.I(string.Format("Wait for server restart for {0} seconds", duration));
            InfoPopup popup = this.popupManager.GetInfoPopup();
            if (popup == null)
            {
                return;
            }

            popup.timeout = duration;
            popup.EnableProgressBar();

            popup.headerText.text = "PLEASE WAIT";
            popup.infoText.text = "Connecting to Gin Rummy Plus\nPlease wait while we reconnect.";
            popup.dismissAction = () =>
            {
                this.ReconnectAutomatically();
            };
            popup.Present();
        }
    }
}
