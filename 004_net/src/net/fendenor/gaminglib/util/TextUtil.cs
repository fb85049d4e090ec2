/*
 * Formats chip counts as text, shortened to K, M or B units when the flags allow, and shortens
 * space-separated names to the first word plus initials. Both methods write into shared static
 * objects, so each call overwrites what the previous call left there.
 */
using System;
using System.Text;
using System.Globalization;

namespace net.fendenor.gaminglib.util
{	
	public static class TextUtil {
		public const long ONE_MILLION = 1000000L;
		public const long ONE_BILLION = 1000000000L;
		public static CultureInfo CULTURE_INFO = CultureInfo.InvariantCulture;
		public static readonly NumberFormatInfo nfi = (NumberFormatInfo) CULTURE_INFO.NumberFormat.Clone();

		/// <summary>
		/// Each comma placed right before the decimal point divides the value by 1000, so two
		/// commas give millions and three give billions.
		/// </summary>
		private const String MILLIONS_FORMAT = "#,##0,,.## M"; // uses .
		private const String BILLIONS_FORMAT = "#,##0,,,.## B";
		private const String BILLIONS_FORMAT_WITH_M = "#,##0,, M";	
		private const String THOUSANDS_FORMAT = "#,##0,.## K";

		public static String GetFormattedChipString(this long chips, string groupSeparator = ".", bool showThousands = false, bool showMillions = true, bool showBillions = true, bool doNotShorten = false) {
			nfi.NumberGroupSeparator = groupSeparator;
			// Units are tried from largest to smallest; with the defaults, 1500000 prints as 1.5 M
			// and 999 falls through to N0 as 999.
			if (!doNotShorten && chips >= ONE_BILLION && showBillions) {
				return chips.ToString(BILLIONS_FORMAT, nfi);
			} else if (!doNotShorten && chips >= ONE_BILLION && showMillions) {
				return chips.ToString(BILLIONS_FORMAT_WITH_M, nfi);
			} else if (!doNotShorten && chips >= ONE_MILLION && showMillions) {
				return chips.ToString(MILLIONS_FORMAT, nfi);
			} else if (!doNotShorten && chips >= 1000 && showThousands) {
				return chips.ToString(THOUSANDS_FORMAT, nfi);
			}
			return chips.ToString("N0", nfi);
		}

		private static StringBuilder sb = new StringBuilder();

        public static string GetShortName(string name)
        {
            if (name == null)
            {
                return string.Empty;
            }
            var arr = name.Split(' ');
            var length = arr.Length;
            if (length < 1)
            {
                return string.Empty;
            }
            sb.Length = 0;
            sb.Append(arr[0]);
            for (var i = 1; i < length; i++)
            {
                // Consecutive spaces produce empty entries, which are skipped, so "Ann  Lee Ray"
                // becomes "Ann L. R.".
                if (arr[i].Length == 0)
                {
                    continue;
                }
                sb.Append(" ").Append(arr[i][0]).Append(".");
            }
            return sb.ToString();
        }
    }
}
