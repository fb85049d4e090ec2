using System;
using System.Collections.Generic;
using System.Linq;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.util.statemachine;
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
        private static void AddPathAndPrizeArt(GameSession session, TournamentSceneView view)
        {
            TournamentWaypointManager path = (TournamentWaypointManager)GameSession.GetField(view, "waypointManager");
            GameSession.SetField(path, "waypoints", Enumerable.Range(0, 12).Select(i => session.AddView<TournamentWaypoint>(path)).ToArray());
            TournamentPrizeImage prize = (TournamentPrizeImage)GameSession.GetField(view, "prizeImage");
            GameSession.SetField(prize, "prizeDigitImages", Enumerable.Range(0, 11).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray());
            GameSession.SetField(prize, "prizeDigitImageContainers", Enumerable.Range(0, 15).Select(i => session.AddView<SpriteRenderer>(prize)).ToArray());
            // The reward's profile badge is a UI object of the scene.
            TournamentRewardView reward = (TournamentRewardView)GameSession.GetField(view, "rewardView");
            GameSession.SetField(reward, "profile", ((Transform)GameSession.GetField(reward, "profile")).gameObject.AddComponent<RectTransform>());
        }

        /// <summary>The transition and tournament scenes as the engine loads them: the transition
        /// that carries the change on, and the tournament's context view with its screen and art.
        /// </summary>
        private static void HoldTournamentScenes(GameSession session)
        {
            StandInPlayerLoop.SceneContents["TransitionScene"] = () => new GameObject("TransitionScene").AddComponent<AnimatedSceneTransition>();
            StandInPlayerLoop.SceneContents["TournamentScene"] = () =>
            {
                GameObject root = new GameObject("TournamentScene");
                root.SetActive(false);
                root.AddComponent<TournamentContextView>();
                AddPathAndPrizeArt(session, session.AddView<TournamentSceneView>(root.transform));
                root.SetActive(true);
            };
        }

        /// <summary>Boots with the game, transition and tournament scenes held, signs in and joins
        /// the tournament from the lobby; returns the tournament's screen once shown.</summary>
        private TournamentSceneView JoinFromTheLobby()
        {
            HoldTournamentScenes(session);
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            Assert.True(session.RunUntil(() => session.Get<LobbyModel>().didReceiveDailyBonusResponse, 10));
            lobby.GetComponent<LobbyScreenMediator>().JoinTournamentRequest();
            RunUntilShown(session, SceneMeta.Type.TOURNAMENT);
            return GameScene.Find<TournamentSceneView>();
        }

        /// <summary>A card as the client and server number it.</summary>
        private static int C(int suit, int rank)
        {
            return suit * 13 + rank;
        }

        [Fact]
        public void LobbyJoinsThenTheSceneStartsAndPlaysTheTournament()
        {
            World world = session.Server.World;
            world.GameStartSeconds = 0.2;
            world.BotThinkSeconds = 0.2;
            // The tournament's table seats the opponent first, so the player is dealt the second
            // ten: A-2-3 of spades, three fours and 7-8-9 of clubs with the king of diamonds, and
            // knocks with the two of hearts drawn; the opponent holds no meld (88 points).
            List<int> deck = new[] { C(0, 8), C(1, 10), C(3, 12), C(0, 11), C(1, 6), C(3, 8), C(0, 13), C(1, 12), C(3, 6), C(3, 10) }
                .Concat(new[] { C(0, 1), C(0, 2), C(0, 3), C(1, 4), C(2, 4), C(3, 4), C(2, 7), C(2, 8), C(2, 9), C(1, 13) })
                .Concat(new[] { C(2, 13), C(3, 2) }).ToList();
            deck.AddRange(Enumerable.Range(1, 52).Except(deck));
            world.NextDeck = () => new List<int>(deck);
            TournamentSceneView view = JoinFromTheLobby();
            TournamentModel tournament = session.Get<TournamentModel>();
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

            // The game scene loads again for the table, which deals to the player's hand.
            GameModel game = session.Get<GameModel>();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene().IsGame() && game.GameState == FsmState.MY_TURN_PASS, 20));
            GameScreenView table = GameScene.Find<GameScreenView>();
            Assert.True(session.RunUntil(() => !table.deck.IsDealing && table.hand.CardCount == 10, 10));
            table.PassButtonPressed();
            Assert.True(session.RunUntil(() => game.GameState == FsmState.MY_TURN_PICK, 20));
            GameScene.DrawFromDeck(session);
            Assert.True(session.RunUntil(() => table.hud.knockButton.gameObject.activeSelf, 5));
            table.Knock();

            // The knock's 86 points win the game of 10: the step is taken, back on the scene.
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.TOURNAMENT && tournament.WinsCount == 1, 40));
            Assert.Equal(1, session.ServerAccount().Tournament.Wins);
            // The join was tracked with the tournament's day, its dates read in seconds.
            DateTime today = DateTime.UtcNow.Date;
            string dates = string.Format("{0} - {1}]", today, today.AddDays(1));
            Assert.True(session.RunUntil(() => Tracked(session, "join_click").Contains(dates), 30));
        }

        /// <summary>The Family field of each tournament event of the phylum that the tracking
        /// service has received from the player.</summary>
        private static List<string> Tracked(GameSession session, string phylum)
        {
            lock (session.Server.World.Sync)
            {
                return session.ServerAccount().Tracked.Select(call => call["data"]["taxonomy"])
                    .Where(taxonomy => taxonomy != null && (string)taxonomy["Phylum"] == phylum)
                    .Select(taxonomy => (string)taxonomy["Family"]).ToList();
            }
        }

        [Fact]
        public void AJoinRefusedForTooFewChipsLeavesThePlayerOnTheSceneToJoinAgain()
        {
            TournamentSceneView view = JoinFromTheLobby();
            TournamentPlayButton play = (TournamentPlayButton)GameSession.GetField(view, "playButton");
            Assert.Equal(ButtonState.Join, play.CurrentState);
            int error = 0;
            session.Get<TournamentErrorSignal>().AddListener(code => error = code);

            // The chips went elsewhere since the client last heard: the server refuses the entry.
            long chips = session.ServerAccount().Chips;
            session.ServerAccount().Chips = 0;
            view.OnPlayButtonPressed();
            Assert.True(session.RunUntil(() => error != 0, 5));
            session.RunFor(2);

            // The client reads too few chips as a cause to stay: the button is back, the player
            // on the scene and still in the tournament.
            Assert.Equal(Vector3.one, play.transform.localScale);
            Assert.Equal(ButtonState.Join, play.CurrentState);
            Assert.Equal(SceneMeta.Type.TOURNAMENT, GinCamera.GetTopScene());
            Assert.NotNull(session.ServerAccount().Tournament);
            session.ServerAccount().Chips = chips;
            view.OnPlayButtonPressed();
            Assert.True(session.RunUntil(() => session.Get<TournamentModel>().State == TournamentState.Active, 5));
        }
    }
}
