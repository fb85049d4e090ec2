/*
 * Serializable response payload carrying the user's tournament info.
 */
using System;

namespace net.fendenor.ginrummy.tournament
{
    [Serializable]
    public class TournamentStartResponse : GinRummyResponse
    {
        public UserTournamentInfo tournamentInfo;
    }
}
