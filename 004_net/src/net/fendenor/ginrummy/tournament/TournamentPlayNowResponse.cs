/*
 * A serializable play-now reply type that adds nothing to its base response.
 */
using System;


namespace net.fendenor.ginrummy.tournament
{
    [Serializable]
    public class TournamentPlayNowResponse : GinRummyResponse
    {
    }
}
