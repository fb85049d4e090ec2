/*
 * Each execution builds a TournamentJoinRequest from the injected Reset flag and sends it through
 * the injected network service; the command keeps no state and makes no checks.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.commands
{
    public class TournamentJoinRequestCommand : Command
    {

        [Inject]
        public bool Reset { get; set; }

        [Inject]
        public INetworkService NetworkService { get; set; }

        public override void Execute()
        {
            var tournamentJoinRequest = new TournamentJoinRequest(Reset);
            NetworkService.Send(tournamentJoinRequest);
        }
    }
}
