// Stand-in for the Unity engine's Application: the program is played in the engine's editor
// (platform WindowsEditor, isEditor true), so the tree's editor proxies are the ones that run.
// persistentDataPath comes from the GINRUMMY_DATA_DIR setting; OpenURL only logs; Quit sets
// StandInPlayerLoop.QuitRequested.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsEditor; }
        }

        public static bool isEditor
        {
            get { return true; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = StandInSettings.DataDirectory;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version
        {
            // These are fixed values here, whatever the project is set to, unlike Unity, which
            // reads the version, identifier and product name from the project's player settings.
            get { return "1.0"; }
        }

        public static string identifier
        {
            get { return "com.Company.ProductName"; }
        }

        public static string productName
        {
            get { return "GinRummy"; }
        }

        public static SystemLanguage systemLanguage
        {
            // This stub always reports English and a local-network connection, whatever the
            // machine's language or network state, unlike Unity, which asks the system.
            get { return SystemLanguage.English; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static int targetFrameRate { get; set; }

        public static void OpenURL(string url)
        {
            // This stub only writes the address to the log, where Unity opens it in the system's
            // browser or handler.
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            StandInPlayerLoop.QuitRequested = true;
        }

        [ThreadStatic]
        private static bool s_InLogHandler;

        // As in the engine, the handlers hear the main thread's messages only; a handler that logs
        // does not reach the handlers again.
        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null || s_InLogHandler || !StandInPlayerLoop.IsMainThread)
            {
                return;
            }
            s_InLogHandler = true;
            try
            {
                handler(condition, stackTrace, type);
            }
            finally
            {
                s_InLogHandler = false;
            }
        }
    }
}
