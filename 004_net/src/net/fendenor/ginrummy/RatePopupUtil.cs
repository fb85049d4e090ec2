/*
 * Keeps the rate-app prompt state in PlayerPrefs: whether the user rated, and when the prompt was
 * last shown. Together these let callers show the prompt again only to non-raters after a
 * seven-day wait.
 */
using System;
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class RatePopupUtil
    {
        public const string userRatedKey = "UserRatedKey";
        public const string ratePopupDisplayDateKey = "RatePopupDisplayDateKey";

        public static void SetDisplayDate(DateTime date)
        {
            PlayerPrefsUtil.SetDateTime(ratePopupDisplayDateKey, date);
        }

        public static void SetUserDidRate()
        {
            PlayerPrefs.SetInt(userRatedKey, 1);
        }

        public static bool UserDidNotRate
        {
            // Only the presence of the key counts, so any stored value marks the user as rated.
            get { return !PlayerPrefs.HasKey(userRatedKey); }
        }

        public static bool WaitingTimeExpired
        {
            get
            {
                const int minimumWaitingDays = 7;
                // Fractional days are compared, so a date 6.9 days back gives false and one 7.0
                // days back gives true.
                return (DateTime.Now - PlayerPrefsUtil.GetDateTime(ratePopupDisplayDateKey)).TotalDays >=
                       minimumWaitingDays;
            }
        }
    }
}
