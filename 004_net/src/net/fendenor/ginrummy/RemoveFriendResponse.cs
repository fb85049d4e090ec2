/*
 * Server response carrying the id of the removed friend as a string.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class RemoveFriendResponse : GinRummyResponse
    {
        public string userId;
    }
}
