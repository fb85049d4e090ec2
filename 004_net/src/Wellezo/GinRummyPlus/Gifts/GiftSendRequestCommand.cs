/*
 * Takes an injected gift and target uid, logs the attempt, and sends a GiftSendRequest through the
 * network service. Unlike the request commands above, which keep one request per instance, it
 * builds a new request on every execution.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftSendRequestCommand : Command
    {
        [Inject]
        public INetworkService NetworkService { get; set; }

        [Inject]
        public GiftModel Gift { get; set; }

        [Inject]
        public long targetUid { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        public override void Execute()
        {
            // Gift is formatted through GiftModel.ToString. For example, id 7 with description
            // Rose and uid 42 logs "Sending gift(7 - Rose) to the user.(42)".
            PeakLogger.I(string.Format("Sending gift({0}) to the user.({1})", Gift, targetUid));
            var request = new GiftSendRequest(targetUid, Gift);
            NetworkService.Send(request);
        }
    }
}
