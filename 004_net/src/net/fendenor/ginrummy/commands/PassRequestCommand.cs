/*
 * Sends a PassRequest carrying the injected turn id through the network service; the command does
 * not wait for a reply.
 */
using strange.extensions.command.impl;

using net.fendenor.gaminglib.network;

using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy.commands
{
    public class PassRequestCommand : Command
    {   
        [Inject]
        public int turnId { get; set; }

        [Inject]
        public INetworkService networkService { get; set; }

        public override void Execute() {
            PassRequest discardRequest = new PassRequest();
            discardRequest.turnId = turnId;
            networkService.Send(discardRequest);
        }
    }
}
