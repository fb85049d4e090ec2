/*
 * Builds the outgoing request that asks the server to start a tournament.
 */
namespace net.fendenor.ginrummy.tournament {
    
    public class TournamentStartRequest : GinRummyRequest {

        public TournamentStartRequest() {
            command = ProtocolConstants.TournamentStartCommand;
        }
    }
}
