// The engine stand-in's settings (a stand-in-only class): each environment variable is read
// here and nowhere else.
using System;
using System.IO;

namespace UnityEngine
{
    internal static class StandInSettings
    {
        /// <summary>GINRUMMY_WEB_ADDRESS: scheme://host:port that replaces the scheme, host and
        /// port of every UnityWebRequest and WWW URL; unset, a URL is used as it is.</summary>
        public static string WebAddress
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("GINRUMMY_WEB_ADDRESS");
                return string.IsNullOrEmpty(value) ? null : value;
            }
        }

        /// <summary>GINRUMMY_DATA_DIR: Application.persistentDataPath (PlayerPrefs are kept in
        /// it); unset, a folder under the temp directory.</summary>
        public static string DataDirectory
        {
            get
            {
                string value = Environment.GetEnvironmentVariable("GINRUMMY_DATA_DIR");
                return string.IsNullOrEmpty(value) ? Path.Combine(Path.GetTempPath(), "ginrummy-data") : value;
            }
        }
    }
}
