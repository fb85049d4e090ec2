/*
 * Builds a user profile request carrying the injected uid and sends it through the network
 * service, without waiting for a reply.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy {
    public class UserProfileReqeustCommand : Command {

        #region Injections
        [Inject] public string uid { get; set; }
        [Inject] public INetworkService networkService { get; set; }
        #endregion

        public override void Execute() {
            UserProfileRequest userProfileRequest = new UserProfileRequest();
            userProfileRequest.userId = uid;
            networkService.Send(userProfileRequest);
        }
    }
}
