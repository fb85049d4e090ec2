/*
 * Runs when the command fires and hands the injected request to the network service, sent as is
 * with whatever chestIndex it holds.
 */
using net.fendenor.gaminglib.network;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
	public class ChestActivateRequestCommand : Command
	{
        [Inject]
        public ChestActivateRequest ChestActivateRequest { get; set; }
        [Inject]
        public INetworkService NetworkService { get; set; }

        public override void Execute()
        {
            NetworkService.Send(this.ChestActivateRequest);
        }
    }
}
