/*
 * Reply to a time bonus claim: a result code and the chips added.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class TimeBonusResponse: GinRummyResponse
    {
        public int result;
        public uint addedChips;
    }   
}
