/*
 * Number helpers: one rounds a value down to its leading digits, and one cuts the digit span out
 * of a text.
 */
using System;
using UnityEngine;

namespace net.fendenor.ginrummy.util
{
    public class NumberUtil
    {
        public static long NormalizeValue(long value, int precision)
        {
            if (value < 0)
            {
                return value;
            }

            // digitNum counts the decimal digits, and n keeps the first precision digits while
            // zeroing the rest. For example, 123456 with precision 2 gives digitNum 6, n 10^4,
            // remainder 3456 and a result of 120000. Precision is clamped to 0..digitNum, so
            // precision 0 gives 0.
            int digitNum = (int) Math.Floor(Math.Log10(value) + 1);
            precision = Mathf.Clamp(precision, 0, digitNum);
            var n = (long)Math.Pow(10, digitNum - precision);
            var remainder = value % n;
            return value - remainder;
        }

        public static string ExtractNumber(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            int firstDigitIndex = -1;
            int endIndex = -1;
            int length = text.Length;
            for (int index = 0; index < length; index++)
            {
                if (char.IsDigit(text[index]))
                {
                    if (firstDigitIndex == -1)
                    {
                        firstDigitIndex = index;
                    }
                    if (index > endIndex)
                    {
                        endIndex = index;
                    }
                }
            }

            if (firstDigitIndex == -1)
            {
                return null;
            }

            // The span runs from the first digit to the last one and keeps whatever lies between,
            // so "a1b2c" gives "1b2"; text with no digit gives null.
            var extractedNumber = text.Substring(firstDigitIndex, endIndex - firstDigitIndex + 1);
            return extractedNumber;
        }
    }
}
