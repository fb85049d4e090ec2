/*
 * Keeps the preferences in the engine's PlayerPrefs. Writes may stay in memory until Save flushes
 * them to disk.
 */
using UnityEngine;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil
{
    /// <summary>
    /// Preferences kept in the engine's PlayerPrefs.
    /// </summary>
    public class UnityPreferences : PreferencesBase
    {
        public override int GetInt(string key)
        {
            // A missing key reads as 0, the default of PlayerPrefs.
            return PlayerPrefs.GetInt(key);
        }

        public override void SetInt(string key, int val)
        {
            PlayerPrefs.SetInt(key, val);
        }

        public override string GetString(string key)
        {
            // The HasKey check makes a missing key read as null instead of PlayerPrefs'
            // empty-string default, as the base class's rule needs.
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
        }

        public override void SetString(string key, string val)
        {
            PlayerPrefs.SetString(key, val);
        }

        public override void DeleteKey(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        public override void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
