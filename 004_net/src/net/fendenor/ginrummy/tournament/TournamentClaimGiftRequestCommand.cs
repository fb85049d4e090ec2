/*
 * Sends a gift-claim request for the step number injected into the command, building a new request
 * on each run and passing it to the network service.
 */
using net.fendenor.gaminglib.network;
using Request = net.fendenor.gaminglib.network.Request;
using net.fendenor.ginrummy.tournament;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentClaimGiftRequestCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public int step { get; set; }

        [Inject]
        public INetworkService NetworkService { get; set; }

        public TournamentClaimGiftRequestCommand()
        {
        }

        public override void Execute()
        {
            TournamentClaimGiftRequest tournamentClaimGiftRequest = new TournamentClaimGiftRequest(step);
            NetworkService.Send(tournamentClaimGiftRequest);
        }
    }
}
