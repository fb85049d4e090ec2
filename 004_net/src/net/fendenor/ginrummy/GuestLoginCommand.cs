/*
 * Guest login: after the base setup, this registers the response handler and sends a
 * GuestLoginRequest built from the app hash and the stored user id.
 */
using net.fendenor.gaminglib.network;
using UnityEngine;

namespace net.fendenor.ginrummy {
    public class GuestLoginCommand : AbstractLoginCommand {
        public GuestLoginCommand() { }

        public override void Execute() {
            logger.D("Execute Guest Login Command");

            base.Execute();
            loginResponseSignal.AddListener(OnLoginEstablished);
            var req = new GuestLoginRequest {
                secret = appModel.hash,
                uid = userModel.UserId
            };
            // The guest token is set only after secret and uid are filled in, by calling
            // GetGuestToken on the request itself.
            req.guestToken = req.GetGuestToken();

            networkService.Send(req);
        }
    }
}
