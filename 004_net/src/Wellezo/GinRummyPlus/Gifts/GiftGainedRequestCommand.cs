/*
 * Sends a GiftGainedRequest through the injected network service. The request is built once per
 * command instance and sent unchanged.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftGainedRequestCommand : Command
    {
        private readonly GiftGainedRequest request = new GiftGainedRequest();

        [Inject]
        public INetworkService NetworkService { get; set; }

        public override void Execute()
        {
            NetworkService.Send(request);
        }
    }
}
