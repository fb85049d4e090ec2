/*
 * Asks to continue the tournament with a number of lives; this constructor leaves watchedAds
 * false.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentContinueRequest : GinRummyRequest
    {
        public int lives;
        public bool watchedAds;

        public TournamentContinueRequest(int lives)
        {
            this.lives = lives;
            command = ProtocolConstants.TournamentContinueCommand;
        }
    }
}
