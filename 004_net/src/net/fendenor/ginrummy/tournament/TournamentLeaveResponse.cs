/*
 * A leave response with no fields of its own; its command uses only the inherited success check
 * and error code.
 */
using System;

namespace net.fendenor.ginrummy.tournament
{
    [Serializable]
    public class TournamentLeaveResponse : GinRummyResponse
    {
    }
}
