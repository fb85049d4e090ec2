/*
 * Reply to a friendship request; accepted is true only when result equals 1.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class SentFriendshipResponse : GinRummyResponse
    {
        public Friend user;
        public int result;

        public bool accepted
        {
            get { return result == 1; }
        }
    }
}
