using System;
using Facebook.Unity;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Facebook app requests of the game: an invitation through the friend selector, and free
    /// coins sent to given friends. The data field tells the two apart when a request is opened.
    /// </summary>
    public class FacebookHelper
    {
        private const string InviteTitle = "Play Gin Rummy";
        private const string InviteMessage = "Come and play Gin Rummy with me!";
        private const string InviteData = "invite";
        private const string SendCoinsTitle = "Free Coins";
        private const string SendCoinsMessage = "Here are some free coins for you!";
        private const string SendCoinsData = "send_chips";

        [Inject]
        public IFacebookService facebookService { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        /// <summary>
        /// With no recipients given, Facebook lets the player pick the friends to invite.
        /// </summary>
        public void SendInviteRequest()
        {
            facebookService.SendAppRequest(InviteMessage, OGActionType.SEND, null, null, InviteData, InviteTitle,
                result => logger.D("Invite request result: " + result.RawResult));
        }

        public void SendCoinsRequest(string[] uids, Action<IAppRequestResult> callback)
        {
            facebookService.SendAppRequest(SendCoinsMessage, OGActionType.SEND, null, uids, SendCoinsData, SendCoinsTitle,
                result =>
                {
                    if (callback != null)
                    {
                        callback(result);
                    }
                });
        }
    }
}
