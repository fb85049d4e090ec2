// Stand-in for the Unity engine's PlayerPrefs: int and string values by key, kept in one
// file (PlayerPrefs.json) under Application.persistentDataPath and written on each change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private static readonly object s_Lock = new object();
        private static Store s_Store;

        private sealed class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Store Current
        {
            get
            {
                if (s_Store == null)
                {
                    string path = FilePath;
                    s_Store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : null;
                    if (s_Store == null)
                    {
                        s_Store = new Store();
                    }
                }
                return s_Store;
            }
        }

        internal static void ResetCache()
        {
            lock (s_Lock)
            {
                s_Store = null;
            }
        }

        private static void Write()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Current, Formatting.Indented));
        }

        private static void RemoveKey(Store store, string key)
        {
            store.ints.Remove(key);
            store.strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                RemoveKey(Current, key);
                Current.ints[key] = value;
                Write();
            }
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            lock (s_Lock)
            {
                int value;
                return Current.ints.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                RemoveKey(Current, key);
                Current.strings[key] = value ?? string.Empty;
                Write();
            }
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            lock (s_Lock)
            {
                string value;
                return Current.strings.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                Store store = Current;
                return store.ints.ContainsKey(key) || store.strings.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                RemoveKey(Current, key);
                Write();
            }
        }

        public static void DeleteAll()
        {
            lock (s_Lock)
            {
                s_Store = new Store();
                Write();
            }
        }

        /// <summary>
        /// Every setter and DeleteKey in this stub already rewrites the file, so Save only writes
        /// the same store again; Unity keeps changes in memory until Save is called or the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            lock (s_Lock)
            {
                Write();
            }
        }
    }
}
