/*
 * Key-value preference store for ints, longs, floats and strings, with key checks, deletion and an
 * explicit Save.
 */
namespace Wellezo.Core.Util
{
    public interface IPreferences
    {
        /// <summary>
        /// Each getter comes in two forms: key only, or key plus a defaultVal argument.
        /// </summary>
        int GetInt(string key);
        int GetInt(string key, int defaultVal);
        long GetLong(string key);
        long GetLong(string key, long defaultVal);
        float GetFloat(string key);
        float GetFloat(string key, float defaultVal);
        string GetString(string key);
        string GetString(string key, string defaultVal);
        /// <summary>
        /// The setters do not take the place of Save; persisting is a separate call.
        /// </summary>
        void SetInt(string key, int val);
        void SetLong(string key, long val);
        void SetFloat(string key, float val);
        void SetString(string key, string val);
        /// <summary>
        /// HasKey lets callers tell a stored value apart from one that was never set.
        /// </summary>
        bool HasKey(string key);
        void DeleteKey(string key);
        /// <summary>
        /// DeleteAll clears every key, not just one type.
        /// </summary>
        void DeleteAll();
        void Save();
    }
}
