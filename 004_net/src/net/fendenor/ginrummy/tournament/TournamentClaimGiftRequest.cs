/*
 * Asks the server to claim the gift of one tournament step, sending the step number with the claim
 * command.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.tournament {

    public class TournamentClaimGiftRequest : GinRummyRequest {

        public int step;
        
        public TournamentClaimGiftRequest(int step) {
            this.step = step;
            command = ProtocolConstants.TournamentClaimGiftCommand;
        }
    }
}
