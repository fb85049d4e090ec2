/*
 * Sends a GiftRemoveRequest through the injected network service. The request is built once per
 * command instance and sent unchanged.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftRemoveRequestCommand : Command
    {
        private readonly GiftRemoveRequest request = new GiftRemoveRequest();

        [Inject]
        public INetworkService NetworkService { get; set; }

        public override void Execute()
        {
            NetworkService.Send(request);
        }
    }
}
