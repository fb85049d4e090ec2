/*
 * Sends a fresh PlayNowRequest with no fields set through the network service and does not wait
 * for a reply.
 */
using strange.extensions.command.impl;

using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    public class PlayNowRequestCommand : Command
    {
        [Inject]
        public INetworkService networkService { get; set; }

        public override void Execute() {
            networkService.Send(new PlayNowRequest());
        }
    }
}
