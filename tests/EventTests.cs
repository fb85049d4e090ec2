using System.Linq;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>Chests: started, opened, and the early open that costs gems.</summary>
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
        public void ChestStartedWithATimerCannotBeOpenedEarlyWithTooFewGems()
        {
            EconomyTests.LoginInLobby(session);
            GameContextView scene = session.AddView<GameContextView>();
            ChestPanelMediator mediator = session.AddView<ChestPanelView>(scene).GetComponent<ChestPanelMediator>();
            ChestModel chests = session.Get<ChestModel>();
            lock (session.Server.World.Sync)
            {
                // A won bronze chest comes in the server's chest update; the player has one gem.
                session.ServerAccount().Chests[1] = session.Server.World.NewChest("BRONZE", false);
                session.ServerAccount().Gems = 1;
                session.Server.World.SendChestUpdate(session.ServerAccount());
            }
            Assert.True(session.RunUntil(() => chests.GetChestByOrder(1) != null, 5));
            int error = -1;
            session.Get<ChestErrorSignal>().AddListener(code => error = code);
            long chips = session.Get<UserModel>().user.chips;

            mediator.ShowChestPopup(chests.GetChestByOrder(1));
            OpenPopup<ChestPopup>().OnButtonPressed();
            Assert.True(session.RunUntil(() => chests.GetChestByOrder(1).isActive, 5));
            Assert.Equal(ChestState.Countdown, chests.GetChestState(chests.GetChestByOrder(1)));
            Assert.Equal(1, chests.GetActiveChestIndex());

            // Opening before the timer ends costs more gems than the player has.
            Assert.True(session.RunUntil(() => UnityEngine.Object.FindObjectsOfType<ChestPopup>().All(p => !p.gameObject.activeInHierarchy), 5));
            mediator.ShowChestPopup(chests.GetChestByOrder(1));
            OpenPopup<ChestPopup>().OnButtonPressed();
            Assert.True(session.RunUntil(() => error != -1, 5));
            Assert.Equal(3, error);
            Assert.Equal(ChestState.Countdown, chests.GetChestState(chests.GetChestByOrder(1)));
            Assert.Equal(chips, session.Get<UserModel>().user.chips);
        }
    }
}
