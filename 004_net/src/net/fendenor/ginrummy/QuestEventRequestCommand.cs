/*
 * Sends a fresh QuestEventRequest through the network service and does nothing else; the reply is
 * handled by a separate command.
 */
using strange.extensions.command.impl;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    public class QuestEventRequestCommand : Command
    {
        [Inject]
        public INetworkService networkService { get; set; }
        public override void Execute()
        {
            QuestEventRequest request = new QuestEventRequest();
            networkService.Send(request);
        }
    }
}
