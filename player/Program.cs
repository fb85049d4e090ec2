using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GinRummy.Player
{
    /// <summary>
    /// Starts the game and runs its frames in real time until it quits, or until
    /// GINRUMMY_RUN_SECONDS have passed when that setting is given. The engine stand-in reads its
    /// own settings (GINRUMMY_WEB_ADDRESS, GINRUMMY_DATA_DIR). It prints the loaded scenes each time
    /// they change.
    /// </summary>
    public static class Program
    {
        public const string RunSecondsVariable = "GINRUMMY_RUN_SECONDS";
        private static string s_LoadedScenes = "";

        public static int Main(string[] args)
        {
            double runSeconds = RunSeconds();
            Game.Start();
            Game.Run(runSeconds, PrintLoadedScenes);
            // The engine quits as the player closes: OnApplicationQuit, then the process ends,
            // whatever threads the game still runs (its logger's writer is one).
            if (!StandInPlayerLoop.QuitRequested)
            {
                Application.Quit();
                StandInPlayerLoop.Step(0f);
            }
            Environment.Exit(0);
            return 0;
        }

        /// <summary>Prints the loaded scenes when they have changed since the last frame; never
        /// stops the run.</summary>
        private static bool PrintLoadedScenes()
        {
            List<string> names = new List<string>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                if (SceneManager.GetSceneAt(i).isLoaded)
                {
                    names.Add(SceneManager.GetSceneAt(i).name);
                }
            }
            string loaded = string.Join(", ", names);
            if (loaded != s_LoadedScenes)
            {
                s_LoadedScenes = loaded;
                Console.WriteLine("Scenes loaded: " + loaded);
            }
            return false;
        }

        /// <summary>The setting's seconds, or -1 (run until the game quits) when it is unset.</summary>
        private static double RunSeconds()
        {
            string value = Environment.GetEnvironmentVariable(RunSecondsVariable);
            if (string.IsNullOrEmpty(value))
            {
                return -1;
            }
            double seconds;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
            {
                throw new ArgumentException(RunSecondsVariable + " is not a number of seconds: " + value);
            }
            return seconds;
        }
    }
}
