/*
 * Leave reply: constants name error codes 1 and 2, and the fields flag auto-kick, no chips,
 * leaving before start, and the table id.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class LeaveTableResponse : GinRummyResponse
    {
        public const int NOT_IN_TABLE = 1;
        public const int GAME_STARTED_ON_SERVER = 2;
        public bool autoKick;
        public bool noChips;
        public bool beforeStart;
        public int tableId;
    }
}
