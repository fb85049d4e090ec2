using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Wellezo.GinRummyPlus;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.wheeloffortune;
using UnityEngine.EventSystems;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>Wheel of fortune and quest events, win streak, the videos' places.</summary>
    public class RewardsTests : GameTest
    {
        public RewardsTests()
        {
            session.Server.World.BotJoinSeconds = 0.2;
            session.Server.World.GameStartSeconds = 0.2;
        }

        /// <summary>Enters the lobby, where the player closes the first visit's welcome and daily
        /// bonus popups; the recover popup's prefab holds the streak's digit art.</summary>
        private LobbyScreenView EnterLobbyAndClosePopups()
        {
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            WinStreakRecoverButton button = Resources.Load<GameObject>("WinStreakRecoverPopup").GetComponentInChildren<WinStreakRecoverButton>(true);
            GameSession.SetField(button, "digits", Enumerable.Range(0, 10).Select(i => Sprite.Create(null, new Rect(), Vector2.zero)).ToArray());
            IPopupManager popups = session.Get<IPopupManager>();
            Assert.True(session.RunUntil(() => session.Get<LobbyModel>().didCheckLobbyViews, 10));
            popups.CloseAllPopups();
            Assert.True(session.RunUntil(() => popups.ActivePopupCount == 0, 5));
            return lobby;
        }

        /// <summary>Closes the popups shown above T's, as the player's taps on them do, and returns
        /// T once its popup is on top.</summary>
        private T PopupOnTop<T>() where T : Popup
        {
            IPopupManager popups = session.Get<IPopupManager>();
            T wanted = null;
            Assert.True(session.RunUntil(() =>
            {
                Popup top = popups.GetActivePopup<Popup>();
                wanted = top as T;
                if (top != null && wanted == null)
                {
                    top.Dismiss();
                }
                return wanted != null;
            }, 10));
            return wanted;
        }

        /// <summary>The ad network's reward callback for the last video that the player watched.
        /// </summary>
        private void ServerRewardsTheLastVideo()
        {
            Assert.True(session.Server.RewardVideo(MoPubAndroid.StandInRewardedCustomData.Last()));
        }

        [Fact]
        public void TheInsistAndLobbyButtonVideosPlayAndTheServerPaysEachItsReward()
        {
            World world = session.Server.World;
            world.InsistDailyBonusVideo = true;
            world.LobbyVideoSteps.Add(new VideoStep { Amount = 500 });
            world.LobbyVideoSteps.Add(new VideoStep { Seconds = 600, Amount = 2, Gems = true });
            MoPubAndroid.StandInFill(true, true);
            GameScene.Hold();
            session.Start();
            List<string> watched = new List<string>();
            session.Get<RewardedAdCompletedSignal>().AddListener(watched.Add);
            session.LoginAsGuest();
            UserModel users = session.Get<UserModel>();
            VideoAdModel videos = session.Get<VideoAdModel>();

            // The daily bonus collected without its video: the player is asked again, and watches.
            PopupOnTop<DailyBonusPopup>().CollectButtonPressed();
            AdInsistPopup insist = PopupOnTop<AdInsistPopup>();
            Account me = session.ServerAccount();
            long chips = me.Chips;
            insist.YesButtonPressed();
            Assert.True(session.RunUntil(() => watched.Contains("daily_bonus"), 5));
            ServerRewardsTheLastVideo();
            Assert.Equal(chips + me.DailyBonusTotal, me.Chips);

            // The lobby button (a UI object of the lobby) pays 500 chips at its first step; the
            // next one waits its ten minutes.
            RALobbyButton button = session.AddView<RectTransform>(GameScene.Find<LobbyScreenView>()).gameObject.AddComponent<RALobbyButton>();
            session.RunFor(0.2);
            button.OnPressed();
            PopupOnTop<RALobbyButtonPopup>().WatchButtonPressed();
            Assert.True(session.RunUntil(() => watched.Contains("lobby"), 5));
            ServerRewardsTheLastVideo();
            Assert.Equal(chips + me.DailyBonusTotal + 500, me.Chips);
            Assert.True(session.RunUntil(() => users.user.chips == me.Chips, 5));
            Assert.Equal(2, videos.data.lobby_button.current_step);
            Assert.Equal(1, World.LobbyVideosToday(me));
        }

        [Fact]
        public void AfterAWonGameTheLoginAfterWinAndLevelUpVideosPlayAndTheServerPaysTheirRewards()
        {
            World world = session.Server.World;
            world.LoginVideoGames = 1;
            world.AfterWinVideoPercent = 20;
            world.LevelUpVideoPercent = 100;
            MoPubAndroid.StandInFill(true, true);
            LobbyScreenView lobby = EnterLobbyAndClosePopups();
            List<string> watched = new List<string>();
            session.Get<RewardedAdCompletedSignal>().AddListener(watched.Add);
            Account me = session.ServerAccount();
            lock (world.Sync)
            {
                // The win's experience takes the player to level 2.
                me.Exp = me.ExpForNextLevel() - 10;
            }
            bool started = false;
            session.Get<StartGameSignal>().AddListener(r => started = true);
            lobby.PlayNow(lobby.carousel.rooms[0]);
            Assert.True(session.RunUntil(() => started, 10));
            bool ended = false;
            session.Get<EndGameSignal>().AddListener(r => ended = true);
            lock (world.Sync)
            {
                // The opponent gives up the game.
                me.Table.ForceWin(me);
            }
            Assert.True(session.RunUntil(() => ended && session.Get<UserModel>().user.level == 2, 5));
            // The game's end popup's leave button; the player confirms leaving the table.
            GameEndPopup end = null;
            Assert.True(session.RunUntil(() => (end = GameScene.Find<GameEndPopup>()) != null, 5));
            end.GreyButtonPressed();
            StatefulConfirmPopup confirm = null;
            Assert.True(session.RunUntil(() => (confirm = GameScene.Find<StatefulConfirmPopup>()) != null, 5));
            confirm.YesButtonPressed();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.LOBBY, 10));

            // Back in the lobby the login video plays, then the after-win and level-up videos are
            // offered; the player watches both.
            Assert.True(session.RunUntil(() => watched.Contains("consecutive_3_games"), 10));
            long chips = me.Chips;
            long afterWin = DailyWinCounter.GetLastBet() * 20 / 100;
            PopupOnTop<RewardedAdPopup>().WatchButtonPressed();
            Assert.True(session.RunUntil(() => watched.Contains("consecutive_wins"), 5));
            ServerRewardsTheLastVideo();
            Assert.Equal(chips + afterWin, me.Chips);

            LevelUpPopup levelUp = PopupOnTop<LevelUpPopup>();
            session.RunFor(0.6);
            Assert.True(((Component)GameSession.GetField(levelUp, "rewardedAdWatchButton")).gameObject.activeSelf);
            levelUp.WatchButtonPressed();
            Assert.True(session.RunUntil(() => watched.Contains("level_up"), 5));
            ServerRewardsTheLastVideo();
            // Double the level's reward: level 2 times 100 chips.
            Assert.Equal(chips + afterWin + 200, me.Chips);
            Assert.True(session.RunUntil(() => session.Get<UserModel>().user.chips == me.Chips, 5));
            Assert.False(session.Server.RewardVideo(MoPubAndroid.StandInRewardedCustomData.Last()));
        }

        [Fact]
        public void LeavingAGameBreaksTheStreakWhichTheLobbyOffersBackForGems()
        {
            LobbyScreenView lobby = EnterLobbyAndClosePopups();
            IPopupManager popups = session.Get<IPopupManager>();
            Account me = session.ServerAccount();
            // The player's last three games were won.
            lock (session.Server.World.Sync)
            {
                me.WinStreak = 3;
                session.Server.World.SendUserInfo(me, "GAME_END");
            }
            bool started = false;
            session.Get<StartGameSignal>().AddListener(r => started = true);
            lobby.PlayNow(lobby.carousel.rooms[0]);
            Assert.True(session.RunUntil(() => started, 10));

            // The menu's leave button: the player is warned that the streak breaks, and goes.
            UserModel users = session.Get<UserModel>();
            session.Get<LeaveTableRequestSignal>().Dispatch();
            StatefulConfirmPopup warning = popups.GetActivePopup<StatefulConfirmPopup>();
            Assert.Contains("WINNING STREAK", warning.infoText.text);
            warning.YesButtonPressed();
            Assert.True(session.RunUntil(() => users.HasWinStreakRecoverChance, 5));
            Assert.Equal(0, me.WinStreak);
            long gems = me.Gems;

            // Back in the lobby, the offer comes up; its button buys the streak back.
            WinStreakRecoverPopup offer = null;
            Assert.True(session.RunUntil(() => (offer = popups.GetActivePopup<WinStreakRecoverPopup>()) != null, 10));
            Assert.Equal(SceneMeta.Type.LOBBY, GinCamera.GetTopScene());
            offer.OnRecoverButtonPressed();
            Assert.True(session.RunUntil(() => users.user.winLoseCount == 3, 5));
            Assert.Equal(gems - World.GemsToRecover(3), me.Gems);
            Assert.Equal(3, me.WinStreak);
            Assert.True(session.RunUntil(() => popups.GetActivePopup<WinStreakRecoverPopup>() == null, 5));
        }

        [Fact]
        public void ARecoverWithTooFewGemsOpensTheStoreAndALapsedOfferIsRefused()
        {
            LobbyScreenView lobby = EnterLobbyAndClosePopups();
            IPopupManager popups = session.Get<IPopupManager>();
            Account me = session.ServerAccount();
            UserModel users = session.Get<UserModel>();
            lock (session.Server.World.Sync)
            {
                me.Gems = 5;
                me.WinStreak = 4;
                session.Server.World.BreakWinStreak(me);
            }
            Assert.True(session.RunUntil(() => users.HasWinStreakRecoverChance, 5));
            Assert.True(lobby.GetComponent<LobbyScreenMediator>().CheckWinStreakRecoverPopup());
            WinStreakRecoverPopup offer = null;
            Assert.True(session.RunUntil(() => (offer = popups.GetActivePopup<WinStreakRecoverPopup>()) != null, 5));

            // 20 gems are asked, 5 held: the store opens for gems and the offer stays.
            offer.OnRecoverButtonPressed();
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.BUY_COINS, 5));
            Assert.Same(offer, popups.GetActivePopup<WinStreakRecoverPopup>());
            Assert.Equal(4, me.LostStreak);
            Assert.Equal(5, me.Gems);

            // Once the offer has lapsed on the server, the retry is refused and the popup goes.
            lock (session.Server.World.Sync)
            {
                me.Gems = 100;
                me.LostStreak = 0;
            }
            offer.OnRecoverButtonPressed();
            Assert.True(session.RunUntil(() => popups.GetActivePopup<WinStreakRecoverPopup>() == null, 5));
            Assert.Equal(0, users.user.winLoseCount);
            Assert.Equal(100, me.Gems);
        }

        [Fact]
        public void AFriendTakingTheOpponentsSeatTakesTheGameOutOfTheStreak()
        {
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            session.Server.World.GameStartSeconds = 60;
            GameModel game = session.Get<GameModel>();
            lobby.PlayNow(lobby.carousel.rooms[0]);
            Assert.True(session.RunUntil(() => game.Opponent != null, 10));
            Assert.True(game.IsGameEligibleForWinStreak);

            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                ann.BecomeFriends();
                bool updated = false;
                session.Get<WinStreakDataUpdateSignal>().AddListener(() => updated = true);
                JsonObject join = new JsonObject();
                join["userId"] = session.ServerAccount().Uid.ToString();
                ann.Send(2012, join);
                Assert.True(session.RunUntil(() => updated && game.Opponent.uid == ann.Uid, 5));
                Assert.Equal(WinStreakData.WinStreakWarning.Friend, game.WinStreakData.reasonCode);
                Assert.False(game.IsGameEligibleForWinStreak);
            }
        }

        /// <summary>The wheel scene as it loads: its context view and the wheel with the parts
        /// that its object carries and its rows of quests.</summary>
        private static void HoldWheelScene()
        {
            StandInPlayerLoop.SceneContents["WheelOfFortuneScene"] = () =>
            {
                GameObject root = new GameObject("WheelOfFortuneScene");
                root.SetActive(false);
                root.AddComponent<WheelOfFortuneContextView>();
                GameObject wheel = new GameObject("WheelOfFortune");
                wheel.transform.SetParent(root.transform, false);
                wheel.AddComponent<Animator>();
                wheel.AddComponent<CanvasGroup>();
                wheel.AddComponent<WheelOfFortuneRotation>();
                wheel.AddComponent<WheelOfFortuneRewards>();
                WheelOfFortuneQuests quests = wheel.AddComponent<WheelOfFortuneQuests>();
                wheel.AddComponent<WheelOfFortuneIcons>();
                // Three rows of quests on each side of the wheel.
                foreach (string side in new[] { "leftQuests", "rightQuests" })
                {
                    GameSession.SetField(quests, side,
                        Enumerable.Range(0, 3).Select(i => new GameObject(side).AddComponent<WheelOfFortuneQuest>()).ToArray());
                }
                wheel.AddComponent<WheelOfFortuneLights>();
                wheel.AddComponent<WheelOfFortuneRewardBoxAnimation>();
                wheel.AddComponent<WheelOfFortune>();
                root.SetActive(true);
            };
        }

        /// <summary>The player's swipe on the wheel, against the clock from its top.</summary>
        private static void Swipe(WheelOfFortuneRotation wheel)
        {
            Vector2 centre = new Vector2(ViewUtil.ScreenWidth * 0.5f, ViewUtil.ScreenHeight * 0.5f);
            Vector2 from = centre + new Vector2(0, 200);
            Vector2 to = centre + new Vector2(200, 0);
            wheel.OnBeginDrag(new PointerEventData(null) { position = from });
            wheel.OnDrag(new PointerEventData(null) { position = to, delta = to - from });
            wheel.OnEndDrag(new PointerEventData(null) { position = to });
        }

        /// <summary>Logs in; the player then reaches level 7 with the day's quests done, so the
        /// quests are asked again and a spin is owed; the lobby's wheel button opens the wheel
        /// through the curtain, its rules show first and are closed.</summary>
        private WheelOfFortune OpenWheelWithTheQuestsDone()
        {
            HoldWheelScene();
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            GameModel game = session.Get<GameModel>();
            Assert.True(session.RunUntil(() => game.questEventResponse != null, 5));
            Assert.False(game.questEventResponse.CanSpin);
            lock (session.Server.World.Sync)
            {
                Account me = session.ServerAccount();
                me.GameCount = 5;
                me.WinCount = 3;
                me.GinCount = 1;
                while (me.Level < 7)
                {
                    me.AddExperience((int)me.ExpForNextLevel());
                }
                session.Server.World.SendUserInfo(me, "LEVEL_CHANGE");
            }
            Assert.True(session.RunUntil(() => game.questEventResponse.CanSpin, 5));

            lobby.WheelButtonPressed();
            TournamentTests.HoldTransitionScene(session, SceneMeta.Type.WHEEL_OF_FORTUNE);
            TournamentTests.RunUntilShown(session, SceneMeta.Type.WHEEL_OF_FORTUNE);
            WheelOfFortune wheel = UnityEngine.Object.FindObjectOfType<WheelOfFortune>();
            session.RunFor(1);
            wheel.RulesCloseButtonPressed(0);
            session.RunFor(0.2);
            return wheel;
        }

        [Fact]
        public void QuestsDoneAtLevelSevenEarnASpinWhosePrivateTablesComeWithTheWheelsEnd()
        {
            // The day's wheel offers private tables as its only booster.
            session.Server.World.WheelBoosters = new[] { "PT" };
            WheelOfFortune wheel = OpenWheelWithTheQuestsDone();
            // The end of the wheel's opening animation lets the player swipe it.
            wheel.OpenAnimationFinished();
            UserModel users = session.Get<UserModel>();
            long chips = users.user.chips;
            QuestEventSpinResponse spin = null;
            session.Get<QuestEventSpinSignal>().AddListener(r => spin = r);
            Swipe(wheel.GetComponent<WheelOfFortuneRotation>());

            Assert.True(session.RunUntil(() => spin != null, 5));
            Assert.True(spin.isSuccess());
            Assert.Equal("PT", spin.boosterResult);
            Assert.True(session.Get<GameModel>().questEventResponse.WOFEvent.isSpinMade);
            Assert.True(session.RunUntil(() => users.user.chips == chips + spin.earnedChips, 5));
            // The wheel's end: the gift call takes the private tables that the booster won.
            Assert.True(session.RunUntil(() => session.ServerAccount().Features.Contains("private_table"), 10));
            Assert.True(session.ServerAccount().SpinMade);
        }

        [Fact]
        public void TheWheelTakesNoSwipeBeforeItOpensAndASpinMadeElsewhereIsRefused()
        {
            WheelOfFortune wheel = OpenWheelWithTheQuestsDone();
            lock (session.Server.World.Sync)
            {
                // The day's spin was made on another device.
                session.ServerAccount().SpinMade = true;
            }
            int spins = 0;
            session.Get<QuestEventSpinRequestSignal>().AddListener(() => spins++);
            Swipe(wheel.GetComponent<WheelOfFortuneRotation>());
            Assert.Equal(0, spins);

            wheel.OpenAnimationFinished();
            QuestEventSpinResponse spin = null;
            session.Get<QuestEventSpinSignal>().AddListener(r => spin = r);
            long chips = session.Get<UserModel>().user.chips;
            Swipe(wheel.GetComponent<WheelOfFortuneRotation>());
            Assert.True(session.RunUntil(() => spin != null, 5));
            Assert.Equal(1, spins);
            Assert.Equal(3, spin.error_code);
            Assert.True(session.Get<GameModel>().questEventResponse.WOFEvent.isSpinMade);
            InfoPopup error = session.Get<IPopupManager>().GetActivePopup<InfoPopup>();
            Assert.Equal("ERROR!", error.headerText.text);
            Assert.Equal(chips, session.Get<UserModel>().user.chips);
        }
    }
}
