using System;
using net.fendenor.gaminglib.network;
using XPlatform.Tuple;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Reply to a friend removal, naming the removed user.
    /// </summary>
    [Serializable]
    public class RemoveFriendResponse : GinRummyResponse
    {
        public string userId;
    }
}
