/*
 * Cancel reply adding no fields; its handler reads only the success flag and error code.
 */
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy.tournament {

    [System.Serializable]
    public class TournamentCancelResponse : GinRummyResponse {
    }
}
