/*
 * Broadcast that a player joined the table, with that player's data.
 */
using System;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class UserJoinedResponse : GinRummyResponse
    {
        public User player;
    }
}
