/*
 * Extension helpers: chip formatting for users, a short display name, a comparison-aware substring
 * test, GameObject component lookup, DOTween activity checks and two string trims. Both
 * GetChipsWithFormat overloads return "-" for a null user; otherwise they pass the chips count to
 * ToChipFormat, which forwards every option to TextUtil.GetFormattedChipString.
 */
using System;
using DG.Tweening;
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.ginrummy.extensions
{
    public static class GinExtensions
    {
        const string NullUserChips = "-";
        const string NullUserName = "Undefined";

        /// <summary>
        /// Options pass through unchanged; neither user overload exposes doNotShorten, so it stays
        /// at its false default here.
        /// </summary>
        public static string GetChipsWithFormat(this User user, string groupSeparator = ",", bool showThousands = false, bool showMillions = true, bool showBillions = true)
        {
            if (user == null)
            {
                return NullUserChips;
            }
            return ToChipFormat(user.chips, groupSeparator, showThousands, showMillions, showBillions);
        }

        public static string GetChipsWithFormat(this PushNotificationListUser user, string groupSeparator = ",", bool showThousands = false, bool showMillions = true, bool showBillions = true)
        {
            if(user == null)
            {
                return NullUserChips;
            }
            return ToChipFormat(user.chips, groupSeparator, showThousands, showMillions, showBillions);
        }

        public static string GetShortName(this PushNotificationListUser user)
        {
            // A null user gives the "Undefined" placeholder instead of calling
            // TextUtil.GetShortName.
            return user == null ? NullUserName : TextUtil.GetShortName(user.name); 
        }

        public static string ToChipFormat(this long chipAmount, string groupSeparator = ",", bool showThousands = false, bool showMillions = true, bool showBillions = true, bool doNotShorten = false)
        {
            return TextUtil.GetFormattedChipString(chipAmount, groupSeparator, showThousands, showMillions, showBillions, doNotShorten);
        }

        /// <summary>
        /// Unlike the plain string.Contains, the caller chooses the comparison, so "Gin
        /// Rummy".Contains("rummy", StringComparison.OrdinalIgnoreCase) is true. A null on either
        /// side gives false, and an empty toCheck gives true because IndexOf returns 0.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            if (source == null || toCheck == null) return false;
            return source.IndexOf(toCheck, comp) >= 0;
        }

        /// <summary>
        /// Returns the T already on the object and adds a new one only when GetComponent yields
        /// null, so repeated calls do not stack duplicates.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>() as T;
            }
            return component;
        }

        public static bool HasComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>() != null;
        }

        /// <summary>
        /// True while an active tween has this transform as its target or id.
        /// </summary>
        public static bool DOIsTweening(this RectTransform rectTransform)
        {
            return DOTween.IsTweening(rectTransform);
        }

        /// <summary>
        /// Same DOTween query as DOIsTweening, available on any Transform.
        /// </summary>
        public static bool IsTweening(this Transform transform)
        {
            return DOTween.IsTweening(transform);
        }

        /// <summary>
        /// Truncates the string to a specified length
        /// </summary>
        /// <param name="value">string to truncate</param>
        /// <param name="length">number of characters to truncate after</param>
        /// <returns>truncated string</returns>
        public static string Truncate(this string value, int length)
        {
            // The length is capped at the string's own length: "Hello".Truncate(3) gives "Hel",
            // while Truncate(10) gives "Hello".
            return string.IsNullOrEmpty(value) ? string.Empty : value.Substring(0, Mathf.Min(value.Length, length));
        }

        /// <summary>
        /// The string with its first character in upper case; null or empty gives an empty string.
        /// </summary>
        public static string UppercaseFirstLetter(this string value)
        {
            // Only the first character is upper-cased, using the invariant culture, so "ace" gives
            // "Ace" and "aCE" gives "ACE".
            return string.IsNullOrEmpty(value) ? string.Empty : char.ToUpperInvariant(value[0]) + value.Substring(1);
        }
    }
}
