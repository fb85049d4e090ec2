using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.util.statemachine;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>
    /// The game scene as the engine would load it: the scene's context view, the lobby, game and
    /// meld screens and the manager that hands them the scene events. Scenes are not written, so
    /// the objects are made here as the scene loads; the references that the scene's objects share
    /// (one game screen, one hand, one deck, ...) name one object each.
    /// </summary>
    public static class GameScene
    {
        public const string Name = "GameScene";

        private static readonly Type[] Shared =
        {
            typeof(LobbyScreenView), typeof(GameScreenView), typeof(MeldScreenView), typeof(TutorialView),
            typeof(GameScreenHUD), typeof(Hand), typeof(Deck), typeof(Pile), typeof(DeadwoodPanel),
            typeof(HowToPlayManager), typeof(ChatPanelView), typeof(MeldRightPanel)
        };

        /// <summary>Makes the scene's objects whenever the game scene loads.</summary>
        public static void Hold()
        {
            StandInPlayerLoop.SceneContents[Name] = Build;
            // The leave confirmation is a popup, not a scene object.
            StandInPlayerLoop.RuntimeTags.Add("LeaveTableConfirmPopup");
        }

        /// <summary>Boots with the game scene held (and the pointer the program's own integration
        /// tests use), logs in as a guest and waits for the lobby.</summary>
        public static LobbyScreenView EnterLobby(GameSession session)
        {
            Hold();
            session.Start();
            session.Injector.Unbind<IUserInput>();
            session.Injector.Bind<IUserInput>().To<MockUserInput>().ToSingleton().CrossContext();
            session.LoginAsGuest();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 5));
            return Find<LobbyScreenView>();
        }

        /// <summary>Opens a public table from the lobby's first room.</summary>
        public static void CreateTable(LobbyScreenView lobby)
        {
            lobby.CreateTable(lobby.carousel.rooms[0]);
            lobby.createTableUI.OnCreateButtonPressed();
        }

        /// <summary>A tap on a card and its release where the pointer then is, a frame later.</summary>
        public static void Tap(GameSession session, Card card, Vector3 pointer)
        {
            MockUserInput input = (MockUserInput)session.Get<IUserInput>();
            input.MockPosition = pointer;
            card.OnPointerDown(null);
            session.RunFor(0.6);
            card.OnPointerUp(null);
        }

        /// <summary>Draws the deck's top card into the hand.</summary>
        public static Card DrawFromDeck(GameSession session)
        {
            Card top = Find<GameScreenView>().deck.GetComponentsInChildren<Card>().Last();
            Tap(session, top, Vector3.zero);
            return top;
        }

        public static T Find<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
        }

        private static void Build()
        {
            GameObject root = new GameObject(Name);
            root.SetActive(false);
            root.AddComponent<GameContextView>();
            LobbyScreenView lobby = Child<LobbyScreenView>(root);
            LobbyScreenView.Carousel carousel = lobby.carousel;
            carousel.rooms = new[] { RoomType.BEGINNERS, RoomType.ROOKIES, RoomType.SHARKS, RoomType.STARS }.Select(type =>
            {
                LobbyRoom room = Child<LobbyRoom>(lobby.gameObject);
                room.type = type;
                return room;
            }).ToArray();
            lobby.carousel = carousel;
            foreach (GameObject tutorial in new[] { lobby.playNowTutorialText, lobby.playNowTutorialHand,
                lobby.wheelOfFortuneTutorialText, lobby.wheelOfFortuneTutorialHand, lobby.tournamentTutorialText, lobby.tournamentTutorialHand })
            {
                tutorial.SetActive(false);
            }
            GameScreenView game = Child<GameScreenView>(root);
            MeldScreenView meld = Child<MeldScreenView>(root);
            Child<GameSceneManager>(root);
            Child<RootComponents>(root);
            Unify(root);
            // The card prefab that the deck makes its cards from.
            GameObject card = new GameObject("Card");
            card.SetActive(false);
            card.transform.SetParent(root.transform, false);
            card.AddComponent<BoxCollider>();
            card.AddComponent<net.fendenor.gaminglib.card.PeakCard>();
            card.AddComponent<Card>();
            game.deck.cardGameObject = card;
            // The meld view's copies of the hand, on their own canvas.
            game.CardContainer.gameObject.AddComponent<Canvas>();
            game.CardContainer.premadeCards = Enumerable.Range(0, 10).Select(i =>
                UnityEngine.Object.Instantiate(card, game.CardContainer.container).GetComponent<Card>()).ToArray();
            meld.opponentCards.cards = Enumerable.Range(0, 10).Select(i =>
                UnityEngine.Object.Instantiate(card, meld.opponentCards.transform).GetComponent<Card>()).ToArray();
            Array.ForEach(meld.opponentCards.cards, c => c.gameObject.SetActive(true));
            // The faded copy that a laid-off card leaves where it was.
            meld.doppelgangerPrefab.AddComponent<net.fendenor.gaminglib.card.PeakCard>();
            meld.doppelgangerPrefab.AddComponent<Doppelganger>();
            // The hand tells a draw from the deck by its holder's name.
            game.deck.gameObject.name = "Deck";
            game.pile.gameObject.name = "Pile";
            game.deck.gameObject.AddComponent<BoxCollider>();
            game.pile.gameObject.AddComponent<BoxCollider>();
            game.gameObject.AddComponent<Canvas>();
            game.hand.listeners.Add(game.gameObject);
            // The hand fans out on an arc round a centre below it, and tilts inside its own parent.
            game.hand.fanCenter.transform.localPosition = new Vector3(0, -20, 0);
            game.hand.transform.SetParent(game.handParent.transform, false);
            game.hud.opponentPlayerView.gameObject.AddComponent<UserProfileOpener>();
            // The knock button's label.
            Child<TMPro.TextMeshProUGUI>(game.hud.knockButton.gameObject);
            // The score popup's line prefab.
            game.hud.scorePopup.scoreLinePrefab.AddComponent<ScoreLine>();
            foreach (WinStreakMeter meter in root.GetComponentsInChildren<WinStreakMeter>(true))
            {
                GameSession.SetField(meter, "digits", Enumerable.Range(0, 10).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray());
            }
            // The chat panel's emoticon art: a sprite each plain one, a prefab each animated one.
            GameSession.SetField(game.chatPanelView, "normalEmotes", Enumerable.Range(0, 64).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray());
            GameSession.SetField(game.chatPanelView, "animatedEmotes", Enumerable.Repeat(Resources.Load<GameObject>("AnimatedEmoticonScript"), 10).ToArray());
            // The shuffle, hidden until a shuffle shows it, and its clip, which ends in the
            // shuffle's end event.
            game.Shuffle.SetActive(false);
            game.Shuffle.AddComponent<Shuffle>();
            game.Shuffle.AddComponent<ShuffleClip>();
            // The inbox badge's count; the meld panel's group labels, and the labels' images
            // in the order of their names.
            GameSession.SetField(game.hud.menuPopup.menuButtonCount, "countText", Child<TMPro.TextMeshProUGUI>(game.hud.menuPopup.menuButtonCount.gameObject));
            meld.meldPanel.meldTexts = Enumerable.Range(0, 3).Select(i => Child<FeedbackText>(meld.meldPanel.gameObject)).ToList();
            foreach (FeedbackText text in root.GetComponentsInChildren<FeedbackText>(true))
            {
                text.gameObject.AddComponent<UnityEngine.UI.Image>();
                GameSession.SetField(text, "sprites", Enumerable.Range(0, 21).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray());
            }
            // The scene's objects are UI objects, but for the table's world: the hand, the deck,
            // the pile and the cards.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                if (t.GetComponentInParent<Hand>() == null && t.GetComponentInParent<Deck>() == null
                    && t.GetComponentInParent<Pile>() == null && t.GetComponentInParent<Card>() == null)
                {
                    t.gameObject.AddComponent<RectTransform>();
                }
            }
            root.SetActive(true);
        }

        /// <summary>The shuffle animation clip (an asset, not in this tree): it plays as its object
        /// shows and fires the shuffle's end event as it ends.</summary>
        private class ShuffleClip : MonoBehaviour
        {
            private void OnEnable()
            {
                StartCoroutine(Play());
            }

            private System.Collections.IEnumerator Play()
            {
                yield return new WaitForSeconds(1);
                GetComponent<Shuffle>().ShuffleDidEnd();
            }
        }

        private static T Child<T>(GameObject parent) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        // Each shared type keeps its shallowest object; every reference to another one of that
        // type names it instead, and the others go.
        private static void Unify(GameObject root)
        {
            MonoBehaviour[] all = root.GetComponentsInChildren<MonoBehaviour>(true);
            HashSet<GameObject> extra = new HashSet<GameObject>();
            foreach (Type type in Shared)
            {
                MonoBehaviour kept = all.Where(c => c.GetType() == type).OrderBy(Depth).First();
                foreach (MonoBehaviour owner in all)
                {
                    foreach (FieldInfo field in SerializedFields(owner.GetType()).Where(f => f.FieldType == type))
                    {
                        MonoBehaviour value = field.GetValue(owner) as MonoBehaviour;
                        if (value != null && value != kept)
                        {
                            field.SetValue(owner, kept);
                            extra.Add(value.gameObject);
                        }
                    }
                }
            }
            foreach (GameObject go in extra)
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
        }

        private static int Depth(Component component)
        {
            int depth = 0;
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                depth++;
            }
            return depth;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                    {
                        yield return field;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The table's jobs as the player runs them, from the lobby to a turn, against
    /// the server stand-in's table and its opponent.
    /// </summary>
    public class TableTests : GameTest
    {
        public TableTests()
        {
            session.Server.World.BotJoinSeconds = 0.2;
            session.Server.World.GameStartSeconds = 0.2;
            session.Server.World.BotThinkSeconds = 0.2;
            session.Server.World.NextRoundSeconds = 0.5;
        }

        private LobbyScreenView EnterLobby()
        {
            return GameScene.EnterLobby(session);
        }

        [Fact]
        public void PlayNowFromTheLobbySeatsThePlayerAtATable()
        {
            LobbyScreenView lobby = EnterLobby();
            LobbyRoom room = lobby.carousel.rooms[1];
            GameModel game = session.Get<GameModel>();
            bool joined = false;
            session.Get<JoinTableSignal>().AddListener(() => joined = true);

            lobby.PlayNow(room);

            Assert.True(session.RunUntil(() => joined));
            GinRummy.GameServer.GameTable table = session.Server.World.Tables.Single();
            Assert.Equal(2, table.RoomId);
            Assert.Equal(2, session.Get<LobbyModel>().RoomId);
            Assert.Equal(table.TableId, game.TableInfo.tableId);
            Assert.Equal(table.Bet, game.TableInfo.bet);
        }

        [Fact]
        public void PlayNowFindsTheRoomWhoseServerNameHasCapitals()
        {
            foreach (GinRummy.GameServer.Room serverRoom in session.Server.World.Rooms)
            {
                serverRoom.Name = char.ToUpper(serverRoom.Name[0]) + serverRoom.Name.Substring(1);
            }
            LobbyScreenView lobby = EnterLobby();
            bool joined = false;
            session.Get<JoinTableSignal>().AddListener(() => joined = true);

            lobby.PlayNow(lobby.carousel.rooms[1]);

            Assert.True(session.RunUntil(() => joined));
            Assert.Equal(2, session.Server.World.Tables.Single().RoomId);
        }

        [Fact]
        public void APressOnARoomsButtonLetsTheCarouselFinishItsMove()
        {
            LobbyScreenView lobby = EnterLobby();
            // A carousel of three rooms, as the lobby's scene holds it.
            GameObject holder = new GameObject("Carousel");
            holder.transform.SetParent(lobby.transform, false);
            for (int i = 0; i < 3; i++)
            {
                GameObject room = new GameObject("Room" + i);
                room.transform.SetParent(holder.transform, false);
                room.AddComponent<RectTransform>();
                room.AddComponent<CanvasGroup>();
                room.AddComponent<LobbyRoom>();
            }
            CarouselController carousel = holder.AddComponent<CarouselController>();
            GameSession.SetField(carousel, "separation", 400f);
            GameSession.SetField(carousel, "gotoDuration", 0.5f);
            session.RunFor(0.1);
            bool arrived = false;
            carousel.GoTo(2, true, () => arrived = true);
            session.RunFor(0.1);

            // The press lands on a room's Enter button, which takes it instead of the carousel.
            PointerEventData press = new PointerEventData(null);
            press.pointerCurrentRaycast = new RaycastResult { gameObject = new GameObject("Enter") };
            carousel.BeginDrag(press);

            Assert.True(session.RunUntil(() => arrived, 2));
            Assert.True(carousel.isUpdating);
            Assert.Same(carousel[2], carousel.GetFrontItem());
        }

        [Fact]
        public void CreateTableFromTheLobbyOpensAPublicTable()
        {
            LobbyScreenView lobby = EnterLobby();
            bool joined = false;
            session.Get<JoinTableSignal>().AddListener(() => joined = true);

            GameScene.CreateTable(lobby);

            Assert.True(session.RunUntil(() => joined));
            GinRummy.GameServer.GameTable table = session.Server.World.Tables.Single();
            Assert.False(table.IsPrivate);
            Assert.Equal(1000, table.Bet);
            Assert.Equal(2, table.GameType);
            GameModel game = session.Get<GameModel>();
            Assert.Equal(table.TableId, game.TableInfo.tableId);
            Assert.False(game.TableInfo.isPrivate);
        }

        [Fact]
        public void OpponentJoinsAndTheStartButtonStartsTheGame()
        {
            session.Server.World.GameStartSeconds = 60;
            LobbyScreenView lobby = EnterLobby();
            GameModel game = session.Get<GameModel>();
            IPopupManager popups = session.Get<IPopupManager>();
            bool started = false;
            session.Get<StartGameSignal>().AddListener(response => started = true);

            GameScene.CreateTable(lobby);

            Assert.True(session.RunUntil(() => game.Opponent != null && popups.GetActiveGameStartPopup() != null
                && popups.GetActiveGameStartPopup().Kind == GameStartPopup.PopupKind.Start));
            GinRummy.GameServer.GameTable table = session.Server.World.Tables.Single();
            Assert.Equal(table.Seats[1].Uid, game.Opponent.uid);
            Assert.Equal(GinRummy.GameServer.GameTable.StateStarting, table.State);

            popups.GetActiveGameStartPopup().GreenButtonPressed();

            Assert.True(session.RunUntil(() => started));
            Assert.Equal(GinRummy.GameServer.GameTable.StateStarted, table.State);
            Assert.Equal(10, game.userHand.Count);
        }

        private GameScreenView Table
        {
            get { return GameScene.Find<GameScreenView>(); }
        }

        private FsmState State
        {
            get { return session.Get<GameModel>().GameState; }
        }

        /// <summary>Opens a public table from the lobby and waits for the player's first turn.</summary>
        private void SitAndWaitForMyTurn()
        {
            LobbyScreenView lobby = EnterLobby();
            GameScene.CreateTable(lobby);
            Assert.True(session.RunUntil(() => State == FsmState.MY_TURN_PASS || State == FsmState.MY_TURN_PICK, 20));
        }

        /// <summary>Drags a hand card onto the pile.</summary>
        private void Throw(Card card)
        {
            Assert.True(session.RunUntil(card.isClickable, 5));
            GameScene.Tap(session, card, Camera.main.WorldToScreenPoint(Table.pile.transform.position));
        }

        [Fact]
        public void APlayerTurnDrawsFromTheDeckAndDiscardsToThePile()
        {
            SitAndWaitForMyTurn();
            List<PlayResponse> plays = new List<PlayResponse>();
            session.Get<PlayerPlaySignal>().AddListener(plays.Add);
            if (State == FsmState.MY_TURN_PASS)
            {
                Table.PassButtonPressed();
                Assert.True(session.RunUntil(() => State == FsmState.MY_TURN_PICK, 20));
            }
            Assert.Equal(10, Table.hand.CardCount);

            Card drawn = GameScene.DrawFromDeck(session);
            Assert.Equal(FsmState.MY_TURN_THROW, State);
            Assert.Equal(11, Table.hand.CardCount);
            Assert.Contains(drawn, Table.hand.cards);
            Card thrown = Table.hand.GetHighestDeadwood(session.Get<GameModel>().unthrowable);
            Throw(thrown);

            Assert.True(session.RunUntil(() => plays.Count == 1));
            Assert.True(plays[0].isSuccess());
            Assert.Equal(thrown.RawIndex, plays[0].throwCard);
            Assert.Equal(1, plays[0].from);
            Assert.Equal(10, Table.hand.CardCount);
        }

        private TutorialView tutorial;

        /// <summary>Waits for the tutorial's notification to open, with the green button's text
        /// where it shows one, does what the player does and waits for it to close.</summary>
        private void Step(string greenText, Action play)
        {
            Assert.True(session.RunUntil(() => tutorial.tutorialNotificationView.isOpen
                && tutorial.tutorialNotificationView.greenButtonParent.activeSelf == (greenText != null)
                && (greenText == null || tutorial.tutorialNotificationView.greenButtonText.text == greenText), 20), "no step " + greenText);
            play();
            Assert.True(session.RunUntil(() => !tutorial.tutorialNotificationView.isOpen, 10), "step stays " + greenText);
        }

        private void Green(string text)
        {
            Step(text, () => tutorial.tutorialNotificationView.GreenButtonPressed());
        }

        private void Pick(Component holder)
        {
            Step(null, () => GameScene.Tap(session, holder.GetComponentsInChildren<Card>().Last(), Vector3.zero));
        }

        [Fact]
        public void TheTutorialPlaysItsScriptedHandThroughToGinAndFindTable()
        {
            LobbyScreenView lobby = EnterLobby();
            lobby.TutorialButtonPressed();
            Assert.True(session.RunUntil(() => (tutorial = GameScene.Find<TutorialView>()) != null && tutorial.tutorialNotificationView != null));
            Green("HELLO");
            Green("GO ON");
            Step(null, () => Table.PassButtonPressed());
            Green("I SEE");
            Pick(Table.deck);
            Step(null, () => Table.Group());
            Step(null, () => Throw(Table.hand.GetCardFromRawIndex(13)));
            Pick(Table.pile);
            Green("I SEE");
            Green("GOTCHA");
            Step(null, () => Throw(Table.hand.GetCardFromRawIndex(35)));
            Pick(Table.deck);
            Step(null, () => Table.Run());
            Step(null, () => Table.Knock());
            Green("GOT IT");
            Green("GOT IT");
            Assert.True(session.RunUntil(() => tutorial.tutorialNotificationView.isOpen
                && tutorial.tutorialNotificationView.greenButtonText.text == "FIND\nTABLE", 20));
        }
    }
}
