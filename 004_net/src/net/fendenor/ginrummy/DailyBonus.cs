/*
 * Holds the server's daily bonus breakdown. A bonus is pending only while data is set and its
 * total is nonzero, and consuming it drops the data so HasBonus turns false.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class DailyBonusData
    {
        public DailyBonus data;

        public bool HasBonus()
        {
            return data != null && data.total_bonus != 0;
        }

        public void ConsumeBonus()
        {
            data = null;  
        }
    }

    [Serializable]
    public class DailyBonus
    {
        public uint level_bonus;
        public int sequence;
        public uint sequence_bonus;
        public uint total_bonus;
        public uint user_level;
        public uint friend_count;
        public uint friend_count_bonus;
        public uint extra_bonus;
        public uint double_bonus_remaining_time;

        public uint DoubleBonusRemainingDays
        {
            // Rounds up to whole days: 90000 seconds gives about 1.04, so 2.
            get { return (uint) Math.Ceiling(double_bonus_remaining_time / 86400f); }
        }
    }
}
