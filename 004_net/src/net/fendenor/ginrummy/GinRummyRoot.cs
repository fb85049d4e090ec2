/*
 * Root Unity component that builds the game's dependency-injection context on Awake:
 * GinRummyContext for a normal run, or IntegrationTestContext plus test setup when BuildInfo
 * reports an integration test. It also turns Unity's pause and resume into a dispatch of
 * ApplicationPausedSignal.
 */
using net.fendenor.gaminglib;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.caching;
using net.fendenor.gaminglib.image;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using UnityTest;

namespace net.fendenor.ginrummy
{
    using strange.extensions.context.impl;
    using System.Text.RegularExpressions;

    public class GinRummyRoot : ContextView
    {
        /// <summary>
        /// Starting time scale for integration tests, set in the inspector; a command-line value
        /// overrides it.
        /// </summary>
        public float TimeScaleForTests = 1.0f;

        [Inject] public IPopupManager popupManager { get; set; }
        [Inject] public IPeakLogger logger { get; set; }

        [Inject] public LobbyModel lobbyModel { get; set; }

        [Inject] public ApplicationPausedSignal applicationPausedSignal { get; set; }

        [Inject] public OneSignalManager oneSignalManager { get; set; }

        [Inject] public RewardedAdManager rewardedAdManager { get; set; }

        [Inject] public IMemoryCache<Texture2DWrapper> lruCache { get; set; }

        // Unity Awake, called before start
        void Awake()
        {
            if (BuildInfo.IsIntegrationTest())
            {
                context = new IntegrationTestContext(this);

                Time.timeScale = TimeScaleForTests;
                UpdateTimeScaleFromCommandLine();
                CreateTestRunnerIfNecessary();
            }
            else // load regular game
            {
                context = new GinRummyContext(this);

            }
        }

        /// <summary>
        /// Reads a whole number from the process command line, e.g. -timeScaleForTests=4 sets
        /// Time.timeScale to 4; without the flag the inspector value stays.
        /// </summary>
        private void UpdateTimeScaleFromCommandLine()
        {
            var match = Regex.Match(System.Environment.CommandLine, "-timeScaleForTests=([0-9]+)");
            if (match.Success)
            {
                Time.timeScale = int.Parse(match.Groups[1].Value);
            }
        }

        private void OnApplicationPause(bool paused)
        {
            // Unity passes true on pause and false on resume.
            applicationPausedSignal.Dispatch(paused);
        }

        /// <summary>
        /// Adds a TestRunner only when the scene has none, so an existing runner is not duplicated.
        /// </summary>
        private void CreateTestRunnerIfNecessary()
        {
            if (FindObjectOfType(typeof(TestRunner)) == null)
            {
                GameObject testRunnerGameObject = new GameObject();
                testRunnerGameObject.name = "TestRunner";
                testRunnerGameObject.AddComponent<TestRunner>();
            }
        }
    }
}
