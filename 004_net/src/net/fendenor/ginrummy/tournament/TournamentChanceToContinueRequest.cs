/*
 * Payload-free request that carries only the chance-to-continue command code to the server.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.tournament {

	public class TournamentChanceToContinueRequest : GinRummyRequest {

		public TournamentChanceToContinueRequest() {
			command = ProtocolConstants.TournamentChanceToContinueCommand;
		}
	}
}
