/*
 * Packs a list of strings into one string and back. Each item is encoded to UTF-8 then base64, and
 * the items are joined with '|'. Base64 output never contains '|', so splitting recovers the items
 * exactly. Null items are written as a sentinel text so that they survive the round trip as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace BillingUnityLibraries.helpers
{
    public class StringHelper
    {
        private const string NullRepresentation = "__null__";
        private static readonly char[] SplitChar = {'|'};

        /// <summary>
        /// An empty array yields an empty string, and there is no trailing separator.
        /// </summary>
        public static string ToStringRepresentation(params string[] stringArray)
        {
            StringBuilder representation = new StringBuilder();
            int length = stringArray.Length;
            for (int i = 0; i < length; i++)
            {
                string str = stringArray[i];
                if (str == null)
                {
                    str = NullRepresentation;
                }
                var bytes = Encoding.UTF8.GetBytes(str);
                representation.Append(Convert.ToBase64String(bytes));
                if (i < length - 1)
                {
                    representation.Append('|');
                }
            }
            return representation.ToString();
        }

        /// <summary>
        /// An empty input splits into one empty field, which decodes to a list holding one empty
        /// string, not an empty list.
        /// </summary>
        public static List<string> ToObjectsFromStringRepresentation(string representation)
        {
            string[] splitObjects = representation.Split(SplitChar);

            List<string> results = new List<string>();

            int length = splitObjects.Length;
            for (int i = 0; i < length; i++)
            {
                var str = splitObjects[i];
                // A field that is not valid base64 throws FormatException.
                var bytes = Convert.FromBase64String(str);
                string original = Encoding.UTF8.GetString(bytes);

                // A real string equal to the sentinel also comes back as null.
                if (NullRepresentation.Equals(original))
                {
                    original = null;
                }
                results.Add(original);
            }
            return results;
        }
    }
}
