using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace GinRummy.Player
{
    /// <summary>
    /// Starts the game and runs its frames in real time until it quits, or until
    /// GINRUMMY_RUN_SECONDS have passed when that setting is given. The engine stand-in reads its
    /// own settings (GINRUMMY_WEB_ADDRESS, GINRUMMY_DATA_DIR).
    /// </summary>
    public static class Program
    {
        public const string RunSecondsVariable = "GINRUMMY_RUN_SECONDS";
        private const double FrameSeconds = 1.0 / 60.0;

        public static int Main(string[] args)
        {
            double runSeconds = RunSeconds();
            Game.Start();
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!StandInPlayerLoop.QuitRequested && (runSeconds < 0 || clock.Elapsed.TotalSeconds < runSeconds))
            {
                double now = clock.Elapsed.TotalSeconds;
                StandInPlayerLoop.Step((float)(now - last));
                last = now;
                double wait = FrameSeconds - (clock.Elapsed.TotalSeconds - now);
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            return 0;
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
