/*
 * Profile data for a user, together with an auto flag.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class UserProfileResponse : GinRummyResponse
    {
        public User user;
        public bool auto;
    }
}
