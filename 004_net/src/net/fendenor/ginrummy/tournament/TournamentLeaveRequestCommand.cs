/*
 * Pairs a request type, whose constructor sets the TOURNAMENT_LEAVE command code, with a command
 * in a second namespace. That command builds a new request on each execution and sends it through
 * the injected network service.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.tournament;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentLeaveRequest : GinRummyRequest
    {
        public TournamentLeaveRequest()
        {
            command = SystemCommand.TOURNAMENT_LEAVE;
        }
    }
}

namespace net.fendenor.ginrummy.commands
{
    public class TournamentLeaveRequestCommand : Command
    {
        [Inject]
        public INetworkService NetworkService { get; set; }

        public override void Execute()
        {
            TournamentLeaveRequest tournamentLeaveRequest = new TournamentLeaveRequest();
            NetworkService.Send(tournamentLeaveRequest);
        }
    }
}
