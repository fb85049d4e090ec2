/*
 * A serializable response for cancelling a play-now search; it adds no fields to its base.
 */
using System;

namespace net.fendenor.ginrummy.tournament
{
   [Serializable]
   public class TournamentPlayNowCancelResponse : GinRummyResponse
   {
      
   }
}
