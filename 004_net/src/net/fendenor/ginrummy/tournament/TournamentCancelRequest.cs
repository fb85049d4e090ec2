/*
 * Request with no payload beyond the tournament cancel command code.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.tournament {

    public class TournamentCancelRequest : GinRummyRequest {
        public TournamentCancelRequest() {
            command = ProtocolConstants.TournamentCancelCommand;
        }
    }
}
