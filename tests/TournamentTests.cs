using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.tournament;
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

        [Fact]
        public void LobbyJoinsThenTheSceneStartsAndPlaysTheTournament()
        {
            EconomyTests.LoginInLobby(session);
            GameContextView lobbyScene = session.AddView<GameContextView>();
            LobbyScreenView lobby = session.AddView<LobbyScreenView>(lobbyScene);
            TournamentContextView scene = session.AddView<TournamentContextView>();
            UnityEngine.Object.DontDestroyOnLoad(scene.gameObject);
            TournamentSceneView view = session.AddView<TournamentSceneView>(scene);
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
            // The start animation needs the scene's prize art, which is not here; the play button
            // it brings up runs this.
            view.GetComponent<TournamentSceneMediator>().SendPlayRequest();
            Assert.True(session.RunUntil(() => session.ServerAccount().Table != null, 5));
            Assert.True(session.ServerAccount().Table.IsTournament);
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.PRIVATE_GAME, 10));
        }
    }
}
