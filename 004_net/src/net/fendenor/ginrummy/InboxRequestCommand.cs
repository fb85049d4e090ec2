/*
 * Sends a parameterless InboxRequest through the network service and does nothing further.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class InboxRequestCommand : Command
    {
        [Inject]
        public INetworkService networkService { get; set; }

        public override void Execute()
        {
            networkService.Send(new InboxRequest());
        }
    }
}
