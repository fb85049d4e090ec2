/*
 * Opens the socket connection to the next server from the app model and turns the outcome into
 * either a finished command or a login failure. Execute retains the command, starts a timer and
 * listens for socket state changes. OnSocketStateChange ignores the intermediate Connecting state,
 * releases on Connected and otherwise fails through CommandFailed, which the timeout override also
 * uses.
 */
namespace net.fendenor.ginrummy
{
    using net.fendenor.gaminglib.command;
    using net.fendenor.gaminglib.network;
    using net.fendenor.ginrummy.signals;
    using net.fendenor.ginrummy.util;
    using strange.extensions.command.impl;
    using Wellezo.GinRummyPlus.Analytics;


    public class SocketConnectCommand : AttributedCommand
    {
        private const int SOCKET_TIMEOUT = 20 * 1000;

        #region Inject properties
        [Inject]
        public LoginType loginType { get; set; }

        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public LoginFailedSignal loginFailedSignal { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public FirstUserAnalytics firstUserAnalytics { get; set; }
        #endregion

        #region implemented abstract members of Command
        public override void Execute()
        {
            logger.D("Execute Socket Connect Command");

            // A second connect while one is pending is rejected at once, without starting the
            // timer or adding the listener.
            if (networkService.connectionState == SocketState.Connecting)
            {
                logger.I("Socket already in connecting state.");
                Fail();
                Release();
                return;
            }

            Retain();

            // The command timer gets one second more than the network timeout: (20000 + 1000) /
            // 1000 = 21 seconds, so the 20-second network limit is reached first.
            StartTimer((SOCKET_TIMEOUT + 1000f) / 1000f);
            socketStateChangeSignal.AddListener(OnSocketStateChange);
            ServerInfo server = appModel.GetNextServer();
            networkService.Connect(server.Host, server.Port, appModel.ping, SOCKET_TIMEOUT);
        }

        public override void CommandTimeouted()
        {
            CommandFailed("Socket Connection Timeouted");
        }
        #endregion

        private void OnSocketStateChange(SocketState state)
        {
            if (state == SocketState.Connecting)
            {
                return;
            }

            if (state == SocketState.Connected)
            {
                socketStateChangeSignal.RemoveListener(OnSocketStateChange);
                firstUserAnalytics.SendSocketConnect();
                Release();
            }
            else
            {
                CommandFailed();
            }

            StopTimer();
        }

        /// <summary>
        /// Resets the login status and reports error code 700 with the given message through the
        /// login-failed signal. It then drops the listener and ends the retained command as failed.
        /// </summary>
        private void CommandFailed(string message = "Socket Connection Failed")
        {
            appModel.loginStatus = LoginState.NOT_LOGGED_IN;
            loginFailedSignal.Dispatch(loginType, new Error(700, message, null));
            socketStateChangeSignal.RemoveListener(OnSocketStateChange);
            Fail();
            Release();
        }
    }
}
