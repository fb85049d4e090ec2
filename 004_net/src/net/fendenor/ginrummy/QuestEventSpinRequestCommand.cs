/*
 * Sends a QuestEventSpinRequest over the network service and finishes at once without waiting for
 * the reply.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
	public class QuestEventSpinRequestCommand : Command
	{
		[Inject]
		public INetworkService networkService { get; set; }

		public override void Execute ()
		{
			QuestEventSpinRequest request = new QuestEventSpinRequest();
			this.networkService.Send(request);
		}
	}
}
