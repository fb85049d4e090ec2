/*
 * Base class for login commands. A subclass sends its login request and registers
 * OnLoginEstablished on loginResponseSignal. A successful response loads the user, friends, daily
 * bonus data and rooms into the models, dispatches loginSuccessSignal, starts an HTTP request for
 * unsendable friends and cleans up. Any failure resets the login-in-progress flag, removes the
 * listener and dispatches loginFailedSignal with an error code.
 */
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using UnityEngine;

namespace net.fendenor.ginrummy {
    public abstract class AbstractLoginCommand : RetainedSocketCommand {
        [Inject]
        public INetworkService networkService { get; set; }
        [Inject]
        public IHttpClient httpClient { get; set; }
        [Inject]
        public LoginType loginType { get; set; }
        [Inject]
        public AppModel appModel { get; set; }
        [Inject]
        public UserModel userModel { get; set; }
        [Inject]
        public LoginResponseSignal loginResponseSignal { get; set; }
        [Inject]
        public LoginSuccessSignal loginSuccessSignal { get; set; }
        [Inject]
        public LoginFailedSignal loginFailedSignal { get; set; }
        [Inject]
        public LobbyModel lobbyModel { get; set; }

        protected AbstractLoginCommand() { }

        /// <summary>
        /// The handler removes itself first so that later responses on the shared signal no longer
        /// reach this command once it has finished.
        /// </summary>
        protected virtual void OnLoginEstablished(LoginResponse response) {
            loginResponseSignal.RemoveListener(OnLoginEstablished);
            appModel.loginInprogress = LoginInprogressType.NO_PROGRESS;

            if (response.isSuccess()) {
                userModel.LoadUser(response.user);
                userModel.friends = response.friends;
                userModel.SortFriendList();
                appModel.dailyBonusData = response.dailyBonusPrint;
                lobbyModel.Rooms = response.rooms;

                loginSuccessSignal.Dispatch(loginType, response);
                // This runs after the success dispatch, and its HTTP result arrives later, so
                // listeners of loginSuccessSignal cannot rely on unsendableFriends being filled
                // yet.
                RequestUnsendableFriends();
                this.CleanupOnSuccess();
            } else {
                var loginError = "Response error.";
                loginFailedSignal.Dispatch(loginType, new Error(response.error_code, loginError));
                // This calls the base CleanupOnError, not this class's override, because the
                // override would dispatch loginFailedSignal a second time with code 700.
                base.CleanupOnError(loginError);
            }
        }

        /// <summary>
        /// Connection-level failures use error code 700, while response errors carry the server's
        /// error_code.
        /// </summary>
        public override void CleanupOnError(string message = "Connection error.") {
            appModel.loginInprogress = LoginInprogressType.NO_PROGRESS;
            base.CleanupOnError(message);
            loginResponseSignal.RemoveListener(OnLoginEstablished);

            loginFailedSignal.Dispatch(loginType, new Error(700, message));
        }

        private void RequestUnsendableFriends() {
            // The POST request sends the web token in a "token" header. On success the response
            // JSON replaces unsendableFriends; on failure the error is only logged and the list
            // stays as it was.
            var request = new HttpRequest.PeakBuilder(appModel.HttpHost + "mobile/sent_chips_friends", RequestMethod.POST)
                .AddHeader("token", appModel.web_token)
                .EnableLog()
                .Build();

            httpClient.Send(request, (response) => {
                UnsendableFriendResponse unsendableFriendResponse = JsonUtility.FromJson<UnsendableFriendResponse>(response.Text);
                if (unsendableFriendResponse.success) {
                    userModel.unsendableFriends = unsendableFriendResponse.data;
                } else {
                    logger.I("Error occured during getting Unsendable friends: " + unsendableFriendResponse.error);
                }
            });
        }
    }
}
