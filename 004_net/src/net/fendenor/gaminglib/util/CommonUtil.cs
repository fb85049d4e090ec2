using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace net.fendenor.gaminglib.util
{
    public static class CommonUtil
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 bytes, e.g. "abc" gives
        /// "900150983cd24fb0d6963f7d28e17f72".
        /// </summary>
        public static string GetMD5FromString(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                StringBuilder sb = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Milliseconds since the Unix epoch, in UTC.
        /// </summary>
        public static long GetUnixTimestamp()
        {
            return (long) (DateTime.UtcNow - epoch).TotalMilliseconds;
        }

        /// <summary>
        /// The UTC time of a Unix timestamp given in seconds.
        /// </summary>
        public static DateTime GetDateTimeFromUnixTimestamp(double seconds)
        {
            return epoch.AddSeconds(seconds);
        }

        /// <summary>
        /// A price with two decimals and a point, e.g. "4,99" or "4.9" gives "4.99" and "4.90";
        /// text that is not a number is returned unchanged.
        /// </summary>
        public static string FormatAmount(string price)
        {
            decimal amount;
            if (!TryParsePrice(price, out amount))
            {
                return price;
            }
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A price with the symbol of its ISO currency code, e.g. ("4.99", "USD") gives "$4.99";
        /// an unknown code is written after the amount, e.g. "4.99 XYZ".
        /// </summary>
        public static string FormatCurrencyByCurrencySymbol(string price, string currencyCode)
        {
            string amount = FormatAmount(price);
            if (string.IsNullOrEmpty(currencyCode))
            {
                return amount;
            }
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                RegionInfo region;
                try
                {
                    region = new RegionInfo(culture.Name);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                if (string.Equals(region.ISOCurrencySymbol, currencyCode, StringComparison.OrdinalIgnoreCase))
                {
                    return region.CurrencySymbol + amount;
                }
            }
            return amount + " " + currencyCode;
        }

        private static bool TryParsePrice(string price, out decimal amount)
        {
            amount = 0;
            if (string.IsNullOrEmpty(price))
            {
                return false;
            }
            return decimal.TryParse(price.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
        }
    }
}
