using System;
using System.Linq;
using System.Text.Json.Nodes;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using UnityEngine.UI;
using Wellezo.GinRummyPlus.Gifts;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>Table gifts, the inbox's coins (collect, send free coins), Facebook app
    /// requests.</summary>
    public class GiftsTests : GameTest
    {
        public GiftsTests()
        {
            // No bot takes the free seat of a table that a test opens.
            session.Server.World.BotJoinSeconds = 600;
        }

        /// <summary>The other player opens a public table and the player joins it from the
        /// friends tab; returns the game scene's context view.</summary>
        private GameContextView SitWith(OtherPlayer other)
        {
            other.OpenTable(100);
            // The lobby of the game scene takes the join.
            GameContextView scene = FriendsTests.ShowLobby(session).GetComponentInParent<GameContextView>();
            FriendsTab tab = session.AddView<FriendsTab>(scene);
            session.RunFor(0.05);
            tab.OnFriendCellButtonClicked(other.Uid, BottomTabButtonActionType.Join);
            GameModel game = session.Get<GameModel>();
            Assert.True(session.RunUntil(() => game.Opponent != null && game.Opponent.uid == other.Uid, 5));
            return scene;
        }

        /// <summary>The table's gift panel as the game scene holds it: a tab for all gifts and one
        /// for each group with its new-gift badge; it wakes with the scene.</summary>
        private GiftView AddGiftPanel(GameContextView scene)
        {
            GameObject go = new GameObject("GiftView");
            go.SetActive(false);
            go.transform.SetParent(scene.transform, false);
            GiftView panel = go.AddComponent<GiftView>();
            GameSession.SetField(panel, "tabs", Enumerable.Range(0, 4).Select(i => new GameObject("Tab").AddComponent<Image>()).ToArray());
            GameSession.SetField(panel, "newGiftBadges", Enumerable.Range(0, 3).Select(i => new GameObject("Badge")).ToArray());
            go.SetActive(true);
            session.RunFor(0.1);
            return panel;
        }

        /// <summary>The gift that a seat of the table shows (0: none).</summary>
        private static int SeatGift(GiftView panel, string seat)
        {
            return (int)GameSession.GetField(GameSession.GetField(panel, seat), "currentGiftId");
        }

        /// <summary>A cell of the panel's list, as it shows them: most held first.</summary>
        private static GiftCell Cell(GiftView panel, int index)
        {
            return panel.GetComponentsInChildren<GiftCell>().Where(c => c.name.EndsWith("(Clone)")).ElementAt(index);
        }

        [Fact]
        public void AGiftPickedFromThePanelReachesTheOpponentsSeatAndOneReceivedShowsAtThePlayers()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                GameContextView scene = SitWith(ann);
                GiftView panel = AddGiftPanel(scene);
                Assert.Equal(3, session.Get<GiftManager>().GetGift(1).quantity);

                panel.Show((int)GiftView.GiftTarget.Opponent);
                Assert.True(panel.IsOpen);
                Cell(panel, 0).OnPressed();
                JsonObject received = ann.Await(6301);
                Assert.Equal(1, (int)received["giftId"]);
                Assert.Equal(ann.Uid, (long)received["targetUid"]);
                Assert.False(panel.IsOpen);
                Assert.True(session.RunUntil(() => SeatGift(panel, "opponentGift") == 1, 5));
                lock (session.Server.World.Sync)
                {
                    Assert.Equal(2, session.ServerAccount().Gifts[1]);
                    Assert.Equal(1, ann.Account.GiftId);
                }

                JsonObject gift = new JsonObject();
                gift["targetUid"] = session.ServerAccount().Uid;
                gift["giftId"] = 2;
                ann.Send(6300, gift);
                UserModel users = session.Get<UserModel>();
                Assert.True(session.RunUntil(() => SeatGift(panel, "playerGift") == 2 && users.user.giftId == 2, 5));
                Assert.Equal(ann.Uid, users.user.giftSender);
            }
        }

        [Fact]
        public void TheOwnSeatsGiftIsRemovedOnRequestAndGiftsThePlayerDoesNotHoldAreNotSent()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                GameContextView scene = SitWith(ann);
                GiftView panel = AddGiftPanel(scene);
                UserModel users = session.Get<UserModel>();
                Account me = session.ServerAccount();
                JsonObject gift = new JsonObject();
                gift["targetUid"] = me.Uid;
                gift["giftId"] = 2;
                ann.Send(6300, gift);
                ann.Await(6301);
                Assert.True(session.RunUntil(() => users.user.giftId == 2, 5));

                // With a gift on the player's seat, the panel for the player offers its removal.
                panel.Show((int)GiftView.GiftTarget.Self);
                Assert.False(panel.IsOpen);
                GiftRemovePopup remove = session.Get<IPopupManager>().GetActivePopup<GiftRemovePopup>();
                remove.YesButtonPressed();
                Assert.Equal(0, (int)ann.Await(6301)["giftId"]);
                Assert.True(session.RunUntil(() => users.user.giftId == 0 && SeatGift(panel, "playerGift") == 0, 5));

                // A gift the player holds none of shows a tip and stays in the open panel.
                panel.Show((int)GiftView.GiftTarget.Opponent);
                GiftCell cake = Cell(panel, 2);
                Assert.Equal(0, session.Get<GiftManager>().GetGift(3).quantity);
                cake.OnPressed();
                Assert.True(panel.IsOpen);

                // The server refuses a gift that the player no longer holds there.
                int error = 0;
                session.Get<GiftErrorSignal>().AddListener(code => error = code);
                lock (session.Server.World.Sync)
                {
                    me.Gifts[1] = 0;
                }
                Cell(panel, 0).OnPressed();
                Assert.True(session.RunUntil(() => error != 0, 5));
                lock (session.Server.World.Sync)
                {
                    Assert.Equal(0, ann.Account.GiftId);
                    Assert.False(me.Gifts.ContainsKey(3));
                }
            }
        }

        /// <summary>The inbox scene as it loads: its context view, the inbox with its tab controller
        /// and coins tab, whose list makes coin rows; references between them name the scene's
        /// one object each.</summary>
        private CollectCoinsTab OpenInbox()
        {
            InboxContextView scene = session.AddView<InboxContextView>();
            GameObject root = new GameObject("Inbox");
            root.SetActive(false);
            root.transform.SetParent(scene.transform, false);
            GameObject inbox = new GameObject("InboxView");
            inbox.transform.SetParent(root.transform, false);
            GameObject tabObject = new GameObject("CollectCoinsTab");
            tabObject.transform.SetParent(inbox.transform, false);
            CollectCoinsTab tab = tabObject.AddComponent<CollectCoinsTab>();
            GameObject row = new GameObject("CollectCoinsItem");
            row.SetActive(false);
            row.transform.SetParent(tab.transform, false);
            GameSession.SetField(tab, "prefab", row.AddComponent<CollectCoinsItem>());
            inbox.AddComponent<TabController>();
            InboxView view = inbox.AddComponent<InboxView>();
            UnityEngine.Object.DestroyImmediate(((Component)GameSession.GetField(view, "collectCoinsTabView")).gameObject);
            GameSession.SetField(view, "collectCoinsTabView", tab);
            GameSession.SetField(tab, "type", TabView.TabType.COLLECT_COINS);
            GameSession.SetField(GameSession.GetField(view, "messageTabView"), "type", TabView.TabType.MESSAGE);
            // The tab's empty-list notice names the scene's one inbox view (a blank copy of it,
            // three levels down, would hold a coins tab with no list).
            object notice = GameSession.GetField(tab, "notification");
            UnityEngine.Object.DestroyImmediate(((Component)GameSession.GetField(notice, "inbox")).gameObject);
            GameSession.SetField(notice, "inbox", view);
            root.SetActive(true);
            return tab;
        }

        [Fact]
        public void TheInboxListsTheLevelUpRewardAndItsCollectButtonPaysIt()
        {
            EconomyTests.LoginInLobby(session);
            Account me = session.ServerAccount();
            long chips = me.Chips;
            CollectCoinsTab tab = OpenInbox();
            session.RunFor(0.5);
            // The player turns to the coins tab.
            tab.transform.parent.GetComponent<TabController>().SelectTab(tab);
            CollectCoinsItem row = null;
            Assert.True(session.RunUntil(() => (row = tab.GetComponentsInChildren<CollectCoinsItem>().FirstOrDefault()) != null, 5));

            row.OnButtonPressed();
            Assert.True(session.RunUntil(() => me.Inbox.Count == 0, 5));
            Assert.Equal(chips + 1000, me.Chips);
            UserModel users = session.Get<UserModel>();
            Assert.True(session.RunUntil(() => users.user.chips == chips + 1000, 5));
        }

        [Fact]
        public void FreeCoinsGoToAFriendAsTheSignedInPlayersAppRequestAndOnlyOnceADay()
        {
            // The player signs in through Facebook.
            Facebook.Unity.FB.StandInSetUser("4711", "Ada", "Lovelace");
            session.Start();
            LoginResponse login = null;
            session.Get<LoginSuccessSignal>().AddListener((type, response) => login = response);
            IntroScreenView intro = session.AddIntro();
            intro.FacebookButtonPressed();
            Assert.True(session.RunUntil(() => login != null));

            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                // The send button of Ann's cell in the friends tab.
                FriendsTab tab = session.AddView<FriendsTab>(session.AddView<GameContextView>());
                session.RunFor(0.1);
                UserModel users = session.Get<UserModel>();
                tab.OnFriendCellButtonClicked(ann.Uid, BottomTabButtonActionType.SendChips);
                Assert.True(session.RunUntil(() => users.unsendableFriends.Contains(ann.Uid.ToString()), 5));
                InboxItem gift;
                lock (session.Server.World.Sync)
                {
                    gift = ann.Account.Inbox.Single(i => i.Type == 1);
                }
                Assert.Equal(login.user.uid, gift.FromUid);
                Assert.Contains("stand-in-request-", gift.ExtraParams);

                // A second send the same day is not credited again.
                tab.OnFriendCellButtonClicked(ann.Uid, BottomTabButtonActionType.SendChips);
                session.RunFor(1);
                lock (session.Server.World.Sync)
                {
                    Assert.Single(ann.Account.Inbox, i => i.Type == 1);
                }
            }
        }
    }
}
