/*
 * Sends a QuestInfoRequest over the network service; QuestInfoResponseCommand stores the reply.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy.wheeloffortune
{
	public class QuestInfoRequestCommand : Command
	{
        [Inject]
        public INetworkService networkService{ get; set; }
        public override void Execute()
        {
			QuestInfoRequest request = new QuestInfoRequest ();
			networkService.Send (request);
        }
	}
}
