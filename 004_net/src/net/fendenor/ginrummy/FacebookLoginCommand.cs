using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.util;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.ginrummy {
    /// <summary>
    /// Facebook login chain: Execute first asks the Facebook service for invitable friends, and
    /// either outcome goes on to request the "me" user info. That info fills the user's uid and
    /// email, and then a FacebookLoginRequest is sent over the socket, with the base class handling
    /// the response. Each callback returns at once if the command has timed out, so late Facebook
    /// replies do nothing.
    /// </summary>
    public class FacebookLoginCommand : AbstractLoginCommand {
        [Inject]
        public IFacebookService facebookService { get; set; }

        public override void Execute() {
            logger.D("Execute Facebook Login Command");
            base.Execute();
            facebookService.GetInvitableFriends(OnInvitableFriendRequestComplete,
                OnInvitableFriendRequestError);
        }

        private void OnInvitableFriendRequestComplete(List<FacebookUser> invitableFriends) {
            if (IsTimeouted) {
                return;
            }

            // A null result is stored as an empty list, so userModel.invitableFriends is never
            // null after this step.
            if (invitableFriends != null) {
                userModel.invitableFriends = invitableFriends;
            } else {
                userModel.invitableFriends = new List<FacebookUser>();
            }

            facebookService.RequestUserInfo("me", OnUserRequestComplete, OnFacebookError);
        }

        /// <summary>
        /// Failing to get invitable friends does not stop login. The error is logged,
        /// invitableFriends keeps its previous value, and the user info request still goes out.
        /// </summary>
        void OnInvitableFriendRequestError(FacebookError error) {
            if (IsTimeouted) {
                return;
            }
            logger.D(error.errorText);
            facebookService.RequestUserInfo("me", OnUserRequestComplete, OnFacebookError);
        }

        void OnUserRequestComplete(FacebookUser user) {
            if (IsTimeouted) {
                return;
            }
            if (userModel.user == null) {
                userModel.user = new User();
            }
            // Convert.ToInt64 throws a FormatException when the Facebook id is not a numeric
            // string.
            userModel.user.uid = System.Convert.ToInt64(user.id);
            userModel.user.email = user.email;

            SendLoginRequest(user);
        }

        void SendLoginRequest(FacebookUser user) {
            // The listener is registered before the request is sent, so the response cannot arrive
            // before anything is listening.
            loginResponseSignal.AddListener(OnLoginEstablished);
            var request = new FacebookLoginRequest {
                secret = appModel.hash,
                uid = user.id,
                name = user.first_name,
                accessToken = facebookService.AccessTokenString,
                hash_code = appModel.hash
            };

            networkService.Send(request);
        }

        /// <summary>
        /// A Facebook error tears the command down by hand and reports code 702, instead of going
        /// through CleanupOnError, which would report 700.
        /// </summary>
        void OnFacebookError(FacebookError error) {
            if (IsTimeouted) {
                return;
            }
            appModel.loginInprogress = LoginInprogressType.NO_PROGRESS;
            StopTimer();
            StopListeningSocketChanges();
            Fail();
            Release();

            loginFailedSignal.Dispatch(loginType, new Error(702, error.errorText));
        }
    }
}
