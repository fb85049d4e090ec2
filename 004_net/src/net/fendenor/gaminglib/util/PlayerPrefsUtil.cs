/*
 * Each getter reads through PlayerPrefs' own int or string getter with a fallback and then
 * converts the result, so a value written by the matching setter reads back unchanged. Longs and
 * dates go through the invariant culture so the text parses the same under every device locale.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace net.fendenor.gaminglib.util
{
    /// <summary>
    /// PlayerPrefs for the types it does not store itself: bools as the ints 1 and 0, longs,
    /// dates and enum names as strings. A missing or unreadable key gives the default.
    /// </summary>
    public static class PlayerPrefsUtil
    {
        public static bool GetBool(string key, bool defaultValue)
        {
            // A true default becomes 1 and false becomes 0, so when the key is missing the int
            // overload's comparison returns exactly this default.
            return GetBool(key, defaultValue ? 1 : 0);
        }

        public static bool GetBool(string key, int defaultValue = 0)
        {
            // Only a stored 1 reads as true; any other int, for example 2 or -1, reads as false.
            return PlayerPrefs.GetInt(key, defaultValue) == 1;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static long GetLong(string key, long defaultValue = 0)
        {
            long value;
            // A missing key gives the empty string, which fails to parse and so falls through to
            // defaultValue.
            if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// DateTime.MinValue when the key was never set.
        /// </summary>
        public static DateTime GetDateTime(string key)
        {
            long binary;
            if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out binary))
            {
                // FromBinary reverses the ToBinary text that SetDateTime writes.
                return DateTime.FromBinary(binary);
            }
            return DateTime.MinValue;
        }

        public static void SetDateTime(string key, DateTime value)
        {
            PlayerPrefs.SetString(key, value.ToBinary().ToString(CultureInfo.InvariantCulture));
        }

        public static T GetEnum<T>(string key, T defaultValue) where T : struct
        {
            T value;
            // Member names are matched as written by SetEnum, case-sensitively, and numeric text
            // such as "2" is also accepted as the value 2.
            if (Enum.TryParse(PlayerPrefs.GetString(key, string.Empty), out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetEnum<T>(string key, T value) where T : struct
        {
            // ToString writes the member name, or the plain number when no member has that value.
            PlayerPrefs.SetString(key, value.ToString());
        }
    }
}
