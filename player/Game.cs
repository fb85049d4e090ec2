using System;
using System.Diagnostics;
using System.Threading;
using net.fendenor.ginrummy;
using UnityEngine;

namespace GinRummy.Player
{
    /// <summary>
    /// What the engine does when it opens the root scene: the build's first scenes, the root
    /// GameObject with GinRummyRoot, whose Awake creates the game's context, and the main camera
    /// with the scene director that loads the intro scene; then frames in real time. The player
    /// and the tests start and run the game here.
    /// </summary>
    public static class Game
    {
        public const string RootObjectName = "GinRummyRoot";
        private const double FrameSeconds = 1.0 / 60.0;

        public static GinRummyRoot Start()
        {
            StandInPlayerLoop.BuildScenes.Clear();
            StandInPlayerLoop.BuildScenes.AddRange(new[] { "RootScene", "IntroScene" });
            GameObject root = new GameObject(RootObjectName);
            GinRummyRoot ginRummyRoot = root.AddComponent<GinRummyRoot>();
            // The engine stand-in makes a blank main camera when start-up first asks for one.
            GameObject camera = Camera.main.gameObject;
            camera.AddComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
            camera.AddComponent<GinCamera>();
            camera.AddComponent<BackButtonManager>();
            camera.AddComponent<CameraScript>();
            camera.AddComponent<net.fendenor.ginrummy.director.PeakDirector>();
            return ginRummyRoot;
        }

        /// <summary>
        /// Runs frames in real time until the game quits, the condition holds, or the seconds
        /// (negative: no limit) have passed.
        /// </summary>
        public static void Run(double seconds, Func<bool> until)
        {
            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (!StandInPlayerLoop.QuitRequested && !until() && (seconds < 0 || clock.Elapsed.TotalSeconds < seconds))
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
        }
    }
}
