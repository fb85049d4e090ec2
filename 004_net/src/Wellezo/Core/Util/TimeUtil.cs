/*
 * Converts between UTC DateTime values and Unix timestamps in whole seconds from the Unix epoch.
 */
using System;

namespace Wellezo.Core.Util
{
    /// <summary>
    /// Unix timestamps in whole seconds, and UTC times.
    /// </summary>
    public static class TimeUtil
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime CurrentDateTime()
        {
            return DateTime.UtcNow;
        }

        public static DateTime TimestampToDateTime(long timestamp)
        {
            return Epoch.AddSeconds(timestamp);
        }

        public static long DateTimeToTimestamp(DateTime dateTimeUtc)
        {
            // The cast truncates toward zero: 90.9 s after the epoch gives 90, and 1.5 s before it
            // gives -1. A DateTime of Unspecified kind is treated as local time by
            // ToUniversalTime.
            return (long) (dateTimeUtc.ToUniversalTime() - Epoch).TotalSeconds;
        }
    }
}
