/*
 * Serializable game-end analytics payload: the game-start fields plus player, opponent score and
 * round count fields.
 */
using System;

namespace net.fendenor.ginrummy.analytics
{
    [System.Serializable]
    public class GameEndEventData : GameStartEventData
    {
        public uint player;
        public uint opponent_score;
        public int number_of_rounds;
    }
}
