namespace Wellezo.Core.Util
{
    /// <summary>
    /// Persistent key-value settings of the analytics state. A missing key reads as 0 or null.
    /// </summary>
    public abstract class PreferencesBase
    {
        public abstract int GetInt(string key);

        public abstract void SetInt(string key, int val);

        public abstract string GetString(string key);

        public abstract void SetString(string key, string val);

        public abstract void DeleteKey(string key);

        public abstract void Save();
    }
}
