using System;
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Counts the day's wins outside tournaments for the after-win video offer, in PlayerPrefs.
    /// The counts start again on a new day. The offer is due once win_game_count wins have been
    /// counted since it was last used, at most max_watch_limit times a day, and only after a win
    /// at a bet no higher than max_bet (0 means no limit).
    /// </summary>
    public static class DailyWinCounter
    {
        private const string DayKey = "DailyWinCounterDay";
        private const string WinCountKey = "DailyWinCounterWins";
        private const string UseCountKey = "DailyWinCounterUses";
        private const string LastBetKey = "DailyWinCounterLastBet";

        public static void IncreaseDailyWinCount(long bet, DateTime day)
        {
            StartDay(day);
            PlayerPrefs.SetInt(WinCountKey, PlayerPrefs.GetInt(WinCountKey, 0) + 1);
            PlayerPrefsUtil.SetLong(LastBetKey, bet);
        }

        public static bool CheckDailyWin(VideoAdDailyWin settings)
        {
            StartDay(DateTime.Today);
            if (PlayerPrefs.GetInt(WinCountKey, 0) < Math.Max(1, settings.win_game_count))
            {
                return false;
            }
            if (PlayerPrefs.GetInt(UseCountKey, 0) >= settings.max_watch_limit)
            {
                return false;
            }
            return settings.max_bet <= 0 || GetLastBet() <= settings.max_bet;
        }

        public static long GetLastBet()
        {
            return PlayerPrefsUtil.GetLong(LastBetKey, 0);
        }

        /// <summary>
        /// The offer was shown or declined: it is used once, and the wins toward the next offer
        /// count from zero.
        /// </summary>
        public static void IncreaseUseCount()
        {
            StartDay(DateTime.Today);
            PlayerPrefs.SetInt(UseCountKey, PlayerPrefs.GetInt(UseCountKey, 0) + 1);
            PlayerPrefs.SetInt(WinCountKey, 0);
        }

        private static void StartDay(DateTime day)
        {
            if (PlayerPrefsUtil.GetDateTime(DayKey).Date != day.Date)
            {
                PlayerPrefsUtil.SetDateTime(DayKey, day.Date);
                PlayerPrefs.SetInt(WinCountKey, 0);
                PlayerPrefs.SetInt(UseCountKey, 0);
            }
        }
    }
}
