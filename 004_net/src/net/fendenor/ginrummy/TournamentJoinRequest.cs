/*
 * Request to join a tournament; the reset flag travels to the server with the join command.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy {

	public class TournamentJoinRequest : GinRummyRequest {
		public bool reset;

		public TournamentJoinRequest(bool shouldReset) {
			command = ProtocolConstants.TournamentJoinCommand;
			reset = shouldReset;
		}
	}
}
