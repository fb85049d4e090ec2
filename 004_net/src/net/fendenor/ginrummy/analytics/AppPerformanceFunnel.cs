/*
 * Records a one-time funnel of analytics step events for the app's first run. On a first run,
 * PostConstruct creates a funnel id and subscribes to the socket, login, game and tutorial
 * signals. Each handled signal maps to a named step that is sent through SendStepEvent. On any
 * other run no id is created, so every step call is dropped, including calls made directly by
 * other code. A login failure is not sent as its own event; it is flagged and carried on the next
 * step event.
 */
using System;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;

namespace net.fendenor.ginrummy.analytics
{
	public class AppPerformanceFunnel
	{
		const String APP_PERFORMANCE = "AppPerformance";

        public const String APP_INIT = "AppInit";
        public const String PLAY_AS_GUEST_BUTTON = "PlayAsGuestButton";
        public const String CONTINUE_AS_GUEST_BUTTON = "ContniueAsGuestButton";
        public const String FACEBOOK_CONNECT_BUTTON = "FacebookConnectButton";
        public const String FACEBOOK_CONNECT = "FacebookConnect";
        public const String PHP = "PHP";
        public const String SOCKET = "Socket";
        public const String JAVA = "Java";
        public const String LOBBY_ARRIVED = "Lobby";
        public const String GAME_START = "GameStart";
        public const String GAME_END = "GameEnd";

        /// <summary>
        /// Set to 1 after a login failure, sent with the next step, then reset to 0.
        /// </summary>
        private int errorOnFunnel;
        private string funnelId;
        /// <summary>
        /// Set by the guest or connect steps and repeated on every later step until another such
        /// step changes it.
        /// </summary>
        private string funnelType;

		[Inject] public UserModel userModel { get; set; }
		[Inject] public GameModel gameModel { get; set; }
        [Inject] public IAnalyticsService analyticsService { get; set; }
        [Inject] public SocketStateChangeSignal socketStateChangeSignal { get; set; }
		[Inject] public LoginSuccessSignal loginSuccessSignal { get; set; }
		[Inject] public LoginFailedSignal loginFailedSignal { get; set; }
		[Inject] public StartGameSignal startGameSignal { get; set; }
		[Inject] public EndGameSignal endGameSignal { get; set; }
        [Inject] public OpenTutorialSignal openTutorialSignal { get; set; }

        [PostConstruct]
		public void PostConstruct()	{
			if(!BuildInfo.IsFirstRun) {
				return;
			}
            funnelId = Guid.NewGuid().ToString();
            socketStateChangeSignal.AddListener(OnSocketStateChange);
			loginSuccessSignal.AddListener(OnLoginSuccess);
			loginFailedSignal.AddListener(OnLoginFailed);
			startGameSignal.AddListener(OnStartGame);
			endGameSignal.AddListener(OnEndGame);
            openTutorialSignal.AddListener(OnOpenTutorial);
		}

		public void SendStepEvent(String step) {	
            if (funnelId == null) {
                return;
            }

            // For example, PlayAsGuestButton sets GuestConnect, and a later Socket or GameStart
            // step is still tagged GuestConnect.
            DefineFunnelType(step);
			analyticsService.SendEvent(
					APP_PERFORMANCE,
					errorOnFunnel.ToString(),
					null,
					step: step,
                    id: funnelId,
                    type: funnelType,
					customData: null
			);
            // Reset after sending, so one login failure is reported on one step only.
            errorOnFunnel = 0;
		}

        private void DefineFunnelType(String step) {
            if (PLAY_AS_GUEST_BUTTON.Equals(step) || CONTINUE_AS_GUEST_BUTTON.Equals(step)) {
                funnelType = "GuestConnect";
            } else if (FACEBOOK_CONNECT_BUTTON.Equals(step) || FACEBOOK_CONNECT.Equals(step)) {
                funnelType = "FacebookConnect";
            }
        }

        private void OnSocketStateChange(SocketState state) {
            if (state == SocketState.Connected) {
                SendStepEvent(SOCKET);
            }
        }

		private void OnLoginSuccess(LoginType loginType, LoginResponse loginResponse) {
            SendStepEvent(JAVA);
        }

		public void OnLoginFailed(LoginType loginType, Error error) {
            errorOnFunnel = 1;
		}

        private void OnStartGame(StartGameResponse startGameResponse) {
            // Only the first round of a game counts as the GameStart step, so later rounds send
            // nothing.
            if (gameModel.IsFirstRound()) {
                SendStepEvent(GAME_START);
            }
        }

        private void OnEndGame(EndGameResponse response) {
            SendStepEvent(GAME_END);
        }

        private void OnOpenTutorial() {
            SendStepEvent("Tutorial");
        }

		/// <summary>
		/// Unsubscribes the handlers when the object is finalized.
		/// </summary>
		~AppPerformanceFunnel() {
			socketStateChangeSignal.RemoveListener(OnSocketStateChange);
			loginSuccessSignal.RemoveListener(OnLoginSuccess);
            startGameSignal.RemoveListener(OnStartGame);
            endGameSignal.RemoveListener(OnEndGame);
            openTutorialSignal.RemoveListener(OnOpenTutorial);
		}
	}
}
