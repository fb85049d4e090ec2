using System;
using System.Globalization;

namespace Wellezo.Core.Util
{
    public static class StringUtil
    {
        /// <summary>
        /// The value as text in the invariant culture, so 1.5 is always "1.5"; null gives an empty
        /// string.
        /// </summary>
        public static string ToStringInvariant(this object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
