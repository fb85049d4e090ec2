/*
 * Sends a new play-now request through the injected network service; the request carries only the
 * command code that its constructor sets.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentPlayRequestCommand : Command
    {
        [Inject]
        public INetworkService NetworkService { get; set; }

        public override void Execute()
        {
            var trr = new TournamentPlayRequest();
            NetworkService.Send(trr);
        }
    }
}
