using System.Collections.Generic;
using System.Linq;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util.statemachine;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>Chests: started, opened, won at the table, and the errors of their requests.</summary>
    public class EventTests : GameTest
    {
        /// <summary>The popup on screen: the one of its kind that is active.</summary>
        internal static T OpenPopup<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Single(p => p.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ChestPopupStartsTheFreeChestAndThenOpensItForChips()
        {
            EconomyTests.LoginInLobby(session);
            GameContextView scene = session.AddView<GameContextView>();
            ChestPanelView panel = session.AddView<ChestPanelView>(scene);
            session.RunFor(0.5);
            ChestPanelMediator mediator = panel.GetComponent<ChestPanelMediator>();
            ChestModel chests = session.Get<ChestModel>();

            bool info = false;
            session.Get<ChestInfoSignal>().AddListener(() => info = true);
            panel.OnInfoPressed();
            Assert.True(session.RunUntil(() => info, 5));
            Assert.Equal(4, chests.chestInfos.Length);

            ChestActivateResponse activated = null;
            session.Get<ChestActivateSignal>().AddListener(r => activated = r);
            ChestOpenResponse opened = null;
            session.Get<ChestOpenSignal>().AddListener(r => opened = r);
            long chips = session.Get<UserModel>().user.chips;

            // The free chest has not started: the popup's button starts it, and with no wait it
            // is ready at once; the button then opens it.
            mediator.ShowChestPopup(chests.GetChestByOrder(0));
            OpenPopup<ChestPopup>().OnButtonPressed();
            Assert.True(session.RunUntil(() => activated != null && chests.GetChestByOrder(0).isActive, 5));
            Assert.Equal(ChestState.Ready, chests.GetChestState(chests.GetChestByOrder(0)));
            Assert.True(session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ChestPopup>().All(p => !p.gameObject.activeInHierarchy), 5));
            mediator.ShowChestPopup(chests.GetChestByOrder(0));
            OpenPopup<ChestPopup>().OnButtonPressed();
            Assert.True(session.RunUntil(() => opened != null, 5));
            Assert.Equal("FREE", opened.chestType);
            Assert.True(session.RunUntil(() => session.Get<UserModel>().user.chips == chips + opened.chipsReward, 5));
        }

        [Fact]
        public void AChestWonAtTheTableTakesItsSlotAtOnce()
        {
            World world = session.Server.World;
            world.BotJoinSeconds = 0.2;
            world.GameStartSeconds = 0.2;
            world.BotThinkSeconds = 0.2;
            // The deal (cards numbered suit * 13 + rank): the player's A-2-3 of spades, three
            // fours, 7-8-9 of clubs and the king of diamonds; the opponent's ten without a meld;
            // the king of clubs up, then the jack and ten of clubs. Both pass the upcard, the
            // opponent draws the jack, and the player draws the ten and knocks: a gin, which ends
            // the game of 10 points.
            List<int> deck = new List<int> { 1, 2, 3, 17, 30, 43, 33, 34, 35, 26, 8, 23, 51, 11, 19, 47, 13, 25, 45, 49, 39, 37, 36 };
            deck.AddRange(Enumerable.Range(1, 52).Except(deck));
            world.NextDeck = () => new List<int>(deck);
            LobbyScreenView lobby = GameScene.EnterLobby(session);
            GameModel game = session.Get<GameModel>();
            ChestModel chests = session.Get<ChestModel>();
            GameScene.CreateTable(lobby);
            GameScreenView table = null;
            Assert.True(session.RunUntil(() => game.GameState == FsmState.MY_TURN_PASS && !(table = GameScene.Find<GameScreenView>()).deck.IsDealing, 20));
            table.PassButtonPressed();
            Assert.True(session.RunUntil(() => game.GameState == FsmState.MY_TURN_PICK, 20));
            GameScene.DrawFromDeck(session);
            Assert.True(session.RunUntil(() => table.hud.knockButton.gameObject.activeSelf, 5));
            EndGameResponse end = null;
            session.Get<EndGameSignal>().AddListener(r => end = r);
            table.Knock();

            // The won chest fills the first free slot; it is the client's to claim, there as the
            // game ends.
            Assert.True(session.RunUntil(() => end != null, 20));
            Assert.Equal(session.Get<UserModel>().user.uid.ToString(), end.winner);
            Assert.Equal(1, end.earnedChest.chestOrder);
            UserChest slot = chests.GetChestByOrder(1);
            Assert.NotNull(slot);
            Assert.Equal(session.ServerAccount().Chests[1].Type, slot.chestType);
            Assert.False(chests.IsClaimed(slot));
        }

        /// <summary>The chest's popup and its button, once the popup last pressed has gone.</summary>
        private void PressChest(ChestPanelMediator mediator, UserChest chest)
        {
            Assert.True(session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ChestPopup>().All(p => !p.gameObject.activeInHierarchy), 5));
            mediator.ShowChestPopup(chest);
            OpenPopup<ChestPopup>().OnButtonPressed();
        }

        /// <summary>Waits for the error popup with this text and closes it with its button.</summary>
        private void CloseError(string text)
        {
            InfoPopup popup = null;
            Assert.True(session.RunUntil(() => (popup = session.Get<IPopupManager>().GetActivePopup<InfoPopup>()) != null && popup.infoText.text == text, 5));
            Assert.Equal("Sorry...", popup.headerText.text);
            popup.DefaultButtonPressed();
            Assert.True(session.RunUntil(() => session.Get<IPopupManager>().GetActivePopup<InfoPopup>() == null, 5));
        }

        [Fact]
        public void ChestErrorsShowTheClientsMessagesAndTooFewGemsOpenTheStore()
        {
            EconomyTests.LoginInLobby(session);
            GameContextView scene = session.AddView<GameContextView>();
            ChestPanelMediator mediator = session.AddView<ChestPanelView>(scene).GetComponent<ChestPanelMediator>();
            ChestModel chests = session.Get<ChestModel>();
            World world = session.Server.World;
            Account me = session.ServerAccount();
            lock (world.Sync)
            {
                // Two won bronze chests come in the server's chest update; the player has one gem.
                me.Chests[1] = world.NewChest("BRONZE", false);
                me.Chests[2] = world.NewChest("BRONZE", false);
                me.Gems = 1;
                world.SendChestUpdate(me);
            }
            Assert.True(session.RunUntil(() => chests.GetChestByOrder(2) != null, 5));
            session.Get<IPopupManager>().CloseAllPopups();
            List<int> errors = new List<int>();
            session.Get<ChestErrorSignal>().AddListener(errors.Add);

            // The second chest was started on another device: the first cannot start.
            lock (world.Sync)
            {
                me.Chests[2].Active = true;
                me.Chests[2].ReadyAt = System.DateTime.UtcNow.AddHours(1);
            }
            PressChest(mediator, chests.GetChestByOrder(1));
            CloseError("You already have an active safe.");

            // The client takes the second chest's countdown as ended while the server's runs on.
            lock (world.Sync)
            {
                me.Chests[2].ReadyAt = System.DateTime.UtcNow;
                world.SendChestUpdate(me);
                me.Chests[2].ReadyAt = System.DateTime.UtcNow.AddHours(1);
            }
            Assert.True(session.RunUntil(() => chests.GetChestState(chests.GetChestByOrder(2)) == ChestState.Ready, 5));
            PressChest(mediator, chests.GetChestByOrder(2));
            CloseError("This safe is not ready yet. Please try again later.");

            // The first chest was opened on another device.
            lock (world.Sync)
            {
                me.Chests[1] = null;
            }
            PressChest(mediator, chests.GetChestByOrder(1));
            CloseError("Failed to retrieve the safe. Please try again later.");

            // Opening the counting chest early costs more gems than the player has: the store.
            lock (world.Sync)
            {
                world.SendChestUpdate(me);
            }
            Assert.True(session.RunUntil(() => chests.GetChestState(chests.GetChestByOrder(2)) == ChestState.Countdown, 5));
            long chips = session.Get<UserModel>().user.chips;
            PressChest(mediator, chests.GetChestByOrder(2));
            Assert.True(session.RunUntil(() => GinCamera.GetTopScene() == SceneMeta.Type.BUY_COINS, 5));
            Assert.Null(session.Get<IPopupManager>().GetActivePopup<InfoPopup>());
            Assert.Equal(new[] { 6, 5, 2, 4 }, errors);
            Assert.Equal(ChestState.Countdown, chests.GetChestState(chests.GetChestByOrder(2)));
            Assert.Equal(chips, session.Get<UserModel>().user.chips);
            Assert.Equal(1, me.Gems);
        }
    }
}
