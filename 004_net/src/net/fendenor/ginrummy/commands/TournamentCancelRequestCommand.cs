/*
 * Each execution builds a new TournamentCancelRequest and sends it through the injected network
 * service; the command keeps no state between runs.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentCancelRequestCommand : Command
    {
        [Inject]
        public INetworkService NetworkService { get; set; }
 
        public override void Execute()
        {
            TournamentCancelRequest request = new TournamentCancelRequest();
            NetworkService.Send(request);
        }
    }
}
