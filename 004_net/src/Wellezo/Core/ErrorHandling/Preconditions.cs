using System;
using UnityEngine;

namespace Wellezo.Core.ErrorHandling
{
    /// <summary>
    /// Soft checks: a failed check logs an error and returns false instead of throwing, so the
    /// caller decides how to carry on. message is a format string for args; null logs the name of
    /// the failed check alone.
    /// </summary>
    public static class Preconditions
    {
        public static bool True(bool condition, string message = null, params object[] args)
        {
            if (!condition)
            {
                Fail("Precondition failed: expected true", message, args);
            }
            return condition;
        }

        public static bool False(bool condition, string message, params object[] args)
        {
            if (condition)
            {
                Fail("Precondition failed: expected false", message, args);
            }
            return !condition;
        }

        public static bool NotNull<T>(T value, string name, params object[] args)
        {
            if (value == null)
            {
                Fail("Precondition failed: null value", name, args);
                return false;
            }
            return true;
        }

        private static void Fail(string check, string message, object[] args)
        {
            if (message == null)
            {
                Debug.LogError(check);
                return;
            }
            string text;
            try
            {
                text = args != null && args.Length > 0 ? string.Format(message, args) : message;
            }
            catch (FormatException)
            {
                text = message;
            }
            Debug.LogError(check + ": " + text);
        }
    }
}
