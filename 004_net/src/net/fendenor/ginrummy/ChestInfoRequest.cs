/*
 * Builds a request tagged with the chest info protocol command, plus a command that sends that
 * single request instance through the injected network service each time it executes.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class ChestInfoRequest : GinRummyRequest
    {
        public ChestInfoRequest()
        {
            command = ProtocolConstants.ChestInfoCommand;
        }
    }

    public class ChestInfoRequestCommand : Command
    {
        readonly ChestInfoRequest request = new ChestInfoRequest();

        [Inject]
        public INetworkService NetworkService { get; set; }

        public override void Execute()
        {
            NetworkService.Send(request);
        }
    }
}
