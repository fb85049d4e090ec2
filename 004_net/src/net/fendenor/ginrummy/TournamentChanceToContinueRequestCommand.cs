/*
 * Asks the server whether the player may continue a tournament. Each run builds a fresh
 * chance-to-continue request and hands it to the injected network service.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.tournament;
using Request = net.fendenor.gaminglib.network.Request;

namespace net.fendenor.ginrummy {
	public class TournamentChanceToContinueRequestCommand : strange.extensions.command.impl.Command {

		[Inject]
		public INetworkService NetworkService {get;set;}

		public TournamentChanceToContinueRequestCommand() {
		}

		public override void Execute()
		{
			TournamentChanceToContinueRequest tournamentChanceToContinueRequest = new TournamentChanceToContinueRequest();
			NetworkService.Send(tournamentChanceToContinueRequest);
		}
	}
}
