using System.Linq;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.tournament;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>The tournament: joined from the lobby, played from its own scene.</summary>
    public class TournamentTests : GameTest
    {
        /// <summary>
        /// Plays the transition scene's part: once a change through it towards the target has
        /// begun, the scene's AnimatedSceneTransition is there to carry it on. Scenes are empty
        /// here, so the views a test puts in outlive the scene that was active when they came.
        /// </summary>
        internal static void HoldTransitionScene(GameSession session, SceneMeta.Type target)
        {
            Assert.True(session.RunUntil(() => GinCamera.GetParameter<SceneMeta.Type>("TargetSceneKey") == target, 5));
            UnityEngine.Object.DontDestroyOnLoad(session.AddView<AnimatedSceneTransition>().gameObject);
        }

        /// <summary>Hears when the director has shown a scene.</summary>
        private class ShownListener : SceneListener
        {
            public bool Shown;
            public void SceneLoading(SceneMeta.Type type) { }
            public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration) { }
            public void SceneShown(SceneMeta.Type type) { Shown = true; }
            public void SceneUnloading(SceneMeta.Type type) { }
            public void SceneUnloaded(SceneMeta.Type type) { }
        }

        /// <summary>Runs until the director has shown the scene.</summary>
        internal static void RunUntilShown(GameSession session, SceneMeta.Type type)
        {
            ShownListener listener = new ShownListener();
            GinCamera.Director.RegisterListener(type, listener);
            Assert.True(session.RunUntil(() => listener.Shown, 10));
            GinCamera.Director.UnregisterListener(type, listener);
        }

        /// <summary>The art that the scene holds for the path and the prize: the twelve steps, and a
        /// sprite each digit and the comma with a renderer each of the prize's fifteen places.</summary>
        internal static void AddPathAndPrizeArt(GameSession session, TournamentSceneView view)
        {
            TournamentWaypointManager path = (TournamentWaypointManager)GameSession.GetField(view, "waypointManager");
            GameSession.SetField(path, "waypoints", Enumerable.Range(0, 12).Select(i => session.AddView<TournamentWaypoint>(path)).ToArray());
            TournamentPrizeImage prize = (TournamentPrizeImage)GameSession.GetField(view, "prizeImage");
            GameSession.SetField(prize, "prizeDigitImages", Enumerable.Range(0, 11).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray());
            GameSession.SetField(prize, "prizeDigitImageContainers", Enumerable.Range(0, 15).Select(i => session.AddView<SpriteRenderer>(prize)).ToArray());
        }

        [Fact]
        public void LobbyJoinsThenTheSceneStartsAndPlaysTheTournament()
        {
            EconomyTests.LoginInLobby(session);
            GameContextView lobbyScene = session.AddView<GameContextView>();
            LobbyScreenView lobby = session.AddView<LobbyScreenView>(lobbyScene);
            TournamentContextView scene = session.AddView<TournamentContextView>();
            UnityEngine.Object.DontDestroyOnLoad(scene.gameObject);
            TournamentSceneView view = session.AddView<TournamentSceneView>(scene);
            AddPathAndPrizeArt(session, view);
            session.RunFor(0.5);
            TournamentModel tournament = session.Get<TournamentModel>();

            lobby.GetComponent<LobbyScreenMediator>().JoinTournamentRequest();
            HoldTransitionScene(session, SceneMeta.Type.TOURNAMENT);
            RunUntilShown(session, SceneMeta.Type.TOURNAMENT);
            Assert.Equal(TournamentState.IsNotStarted, tournament.State);

            // The play button first pays the entry, then looks for an opponent.
            long chips = session.ServerAccount().Chips;
            view.OnPlayButtonPressed();
            Assert.True(session.RunUntil(() => tournament.State == TournamentState.Active, 5));
            Assert.Equal(chips - World.TournamentEntryChips, session.ServerAccount().Chips);
            // The start animation brings up the play button.
            TournamentPlayButton play = (TournamentPlayButton)GameSession.GetField(view, "playButton");
            Assert.True(session.RunUntil(() => play.CurrentState == ButtonState.Play, 10));
            view.OnPlayButtonPressed();
            Assert.True(session.RunUntil(() => session.ServerAccount().Table != null, 5));
            Assert.True(session.ServerAccount().Table.IsTournament);
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.PRIVATE_GAME, 10));
        }
    }
}
