/*
 * Serializable record pairing a user chest with whether it can be claimed and the game id stored
 * with it.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class UnclaimedChest
    {
        public UserChest chest;
        public bool canBeClaimed;
        public int gameId;

        public UnclaimedChest(UserChest chest, bool canBeClaimed, int gameId)
        {
            this.chest = chest;
            this.canBeClaimed = canBeClaimed;
            this.gameId = gameId;
        }
    }
}
