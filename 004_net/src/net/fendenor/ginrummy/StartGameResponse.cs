/*
 * Game-start payload with ids, safe chips, the dealt hand and deck, plus win-streak data that
 * describes eligibility through a reason code and the rewards on a win.
 */
using System;
using System.Collections.Generic;
using net.fendenor.gaminglib.network;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class StartGameResponse : GinRummyResponse
    {
        public int gameId;
        public int roundId;
        public int tableId;
        public int safeChips;
        public List<int> userHand;
        public DeckModel desktop;
        public WinStreakData winLoseInfo;
    }
    
    [Serializable]
        public class WinStreakData
        {
            /// <summary>
            /// None means the game counts toward the streak; GameModel also accepts InventoryFull.
            /// </summary>
            public enum WinStreakWarning
            {
                None,
                MinLevel,
                MinBet,
                Friend,
                SameRival,
                Tournament,
                InventoryFull
            }
    
            public int minLevel;
            public long minBet;
            public WinStreakWarning reasonCode;
            public long chipsAvgOnWin;
            public string chestOnWin;
        }
}
