using System;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.director;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    public class EconomyTests : IDisposable
    {
        private readonly GameSession session = new GameSession();

        public void Dispose()
        {
            session.Dispose();
        }

        /// <summary>
        /// Logs in as a guest who declined the Google Play prompt before, so the post-login steps
        /// and the lobby follow the login; the root scene's camera carries the scene director.
        /// </summary>
        public static void LoginInLobby(GameSession session)
        {
            // TEMPORARY until t1's harness holds the root scene's camera.
            StandInPlayerLoop.BuildScenes.Clear();
            StandInPlayerLoop.BuildScenes.AddRange(new[] { "RootScene", "IntroScene" });
            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<GinCamera>();
            session.Start();
            camera.AddComponent<PeakDirector>();
            session.RunFor(0.1);
            PlayerPrefsUtil.SetDateTime(GooglePlayAccountHelper.CancelDatePrefsKey, DateTime.Now);
            session.LoginAsGuest();
            Assert.True(session.RunUntil(() => session.Get<LobbyModel>().didReceiveDailyBonusResponse, 10));
        }

        [Fact]
        public void Scratch()
        {
            session.Server.World.Logger = Console.WriteLine;
            LoginInLobby(session);
            session.RunFor(8);
        }
    }
}
