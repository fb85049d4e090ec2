/*
 * Broadcast that a player left the table, with that player's data.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class UserLeftResponse : GinRummyResponse
    {
        public User player;
    }
}
