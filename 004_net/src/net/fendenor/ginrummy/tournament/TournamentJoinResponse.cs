/*
 * A serializable join response with two fields, both of which the join response command copies
 * into the tournament model.
 */
using System;

namespace net.fendenor.ginrummy.tournament
{
    
    [Serializable]
    public class TournamentJoinResponse : GinRummyResponse
    {
        public UserTournamentInfo userTournamentInfo;
        public TournamentDetails tournament;
    }
}
