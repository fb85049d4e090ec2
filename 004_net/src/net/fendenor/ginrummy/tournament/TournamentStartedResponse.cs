/*
 * Carries a server reply with the details of a started tournament.
 */
namespace net.fendenor.ginrummy.tournament {

    public class TournamentStartedResponse : GinRummyResponse {
        public TournamentDetails tournament;
    }
}
