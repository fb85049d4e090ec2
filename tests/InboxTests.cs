using System.Linq;
using System.Text.Json.Nodes;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>Private messages.</summary>
    public class InboxTests : GameTest
    {
        /// <summary>
        /// Filters on the cell view's own active flag, not only on whether its game object is
        /// active, so a child cell counts as shown only with that flag set.
        /// </summary>
        private static T[] Shown<T>(TabView tab) where T : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
        {
            return tab.GetComponentsInChildren<T>().Where(cell => cell.active).ToArray();
        }

        private static string Text(MessageCell cell)
        {
            // Reads the cell's private messageText field through the session's reflection helper;
            // the cast fails if that field holds anything but a TextMeshProUGUI.
            return ((TMPro.TextMeshProUGUI)GameSession.GetField(cell, "messageText")).text;
        }

        /// <summary>The inbox as its scene holds it: the view with its tab controller, and the
        /// message tab among its tabs with its no-message notice, whose friend list's cell prefab
        /// holds three columns. Opening the tab asks for the friends and the threads.</summary>
        private MessageTab OpenMessageTab()
        {
            InboxContextView scene = session.AddView<InboxContextView>();
            InboxView inbox = session.AddView<InboxView>(scene);
            MessageTab tab = (MessageTab)GameSession.GetField(inbox, "messageTabView");
            GameSession.SetField(tab, "type", TabView.TabType.MESSAGE);
            // Its cell prefabs are UI objects.
            ((MessageFriendCell)GameSession.GetField(tab, "threadCellPrefab")).gameObject.AddComponent<RectTransform>();
            ((MessageCell)GameSession.GetField(tab, "messageCellPrefab")).gameObject.AddComponent<RectTransform>();
            // The notice is added under the tab and then stored in the tab's field, so the tests
            // can fetch it back from the tab.
            MessageDataNotification notice = session.AddView<MessageDataNotification>(tab);
            GameSession.SetField(tab, "noMessageNotification", notice);
            MessageFriendSelectListView list = (MessageFriendSelectListView)GameSession.GetField(notice, "messageFriendSelectListView");
            MessageFriendSelectListCell cell = (MessageFriendSelectListCell)GameSession.GetField(list, "messageFriendSelectListCellPrefab");
            cell.gameObject.AddComponent<RectTransform>();
            // Each array set below is built from these same columns in order, so index i of every
            // array refers to column i.
            GameObject[] columns = Enumerable.Range(0, 3).Select(i => new GameObject("column" + i)).ToArray();
            foreach (GameObject column in columns)
            {
                column.AddComponent<RectTransform>();
                column.transform.SetParent(cell.transform, false);
            }
            cell.playerImages = columns.Select(c => c.AddComponent<RawImage>()).ToArray();
            GameSession.SetField(cell, "subCells", columns);
            GameSession.SetField(cell, "cellBackgrounds", columns.Select(c => c.AddComponent<Image>()).ToArray());
            GameSession.SetField(cell, "cellColors", new[] { Color.white });
            foreach (string texts in new[] { "playerNames", "playerChips", "playerLevels" })
            {
                GameSession.SetField(cell, texts, columns.Select(c => session.AddView<TMPro.TextMeshProUGUI>(c.transform)).ToArray());
            }
            // The controller is added only once the tab and notice are wired.
            TabController tabs = inbox.gameObject.AddComponent<TabController>();
            session.RunFor(0.05);
            tabs.SelectTab(tab);
            return tab;
        }

        /// <summary>
        /// With a friend and no threads yet, the tab shows the no-message notice and hides the
        /// footer's input. Picking the friend from the notice's list swaps them, and the first line
        /// sent both reaches the friend and gives the tab its only thread, with that one message.
        /// </summary>
        [Fact]
        public void AFirstLineToAFriendPickedFromTheNoMessageNoticeMakesTheThread()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                ann.BecomeFriends();
                MessageTab tab = OpenMessageTab();
                MessageDataNotification notice = (MessageDataNotification)GameSession.GetField(tab, "noMessageNotification");
                // Passing true includes inactive objects, so the input is found while it is still
                // hidden.
                InputField input = tab.GetComponentInChildren<MessageFooterView>().GetComponentInChildren<InputField>(true);
                Assert.True(session.RunUntil(() => notice.gameObject.activeSelf, 5));
                Assert.False(input.gameObject.activeSelf);

                notice.OnFriendListButtonPressed();
                MessageFriendSelectListCell row = null;
                // The predicate assigns row as it polls, so once the wait succeeds row holds the
                // first active list cell.
                Assert.True(session.RunUntil(() => (row = notice.GetComponentsInChildren<MessageFriendSelectListCell>().FirstOrDefault(c => c.active)) != null, 5));
                row.OnButtonPressedFirstUser();
                Assert.False(notice.gameObject.activeSelf);
                Assert.True(input.gameObject.activeSelf);

                input.text = "hello Ann";
                tab.GetComponentInChildren<MessageFooterView>().OnSendButtonPressed();
                // Await returns the JSON body the other player received under command 6204; its
                // text must be the line just sent.
                Assert.Equal("hello Ann", ann.Await(6204)["text"].ToString());
                Assert.True(session.RunUntil(() => Shown<MessageFriendCell>(tab).Length == 1 && Shown<MessageCell>(tab).Length == 1, 5));
                Assert.Equal("hello Ann", Text(Shown<MessageCell>(tab)[0]));
            }
        }

        /// <summary>
        /// Here the friend writes first, so the thread exists before the tab opens. The reply sent
        /// from the footer appears after the received line, reaches the friend, and is stored on
        /// the server in the same thread.
        /// </summary>
        [Fact]
        public void AFriendsThreadOpensFromTheMessageTabAndTheFooterSendsTheReply()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                ann.BecomeFriends();
                JsonObject text = new JsonObject();
                text["toUid"] = session.ServerAccount().Uid;
                text["text"] = "hi there";
                ann.Send(6201, text);
                ann.Await(6204);

                MessageTab tab = OpenMessageTab();
                MessageFriendCell[] threads = null;
                Assert.True(session.RunUntil(() => (threads = Shown<MessageFriendCell>(tab)).Length == 1, 5));

                // The thread's history comes from the server once the player taps it.
                threads[0].OnButtonPressed();
                Assert.True(session.RunUntil(() => Shown<MessageCell>(tab).Length == 1, 5));
                Assert.Equal("hi there", Text(Shown<MessageCell>(tab)[0]));

                MessageFooterView footer = tab.GetComponentInChildren<MessageFooterView>();
                footer.GetComponentInChildren<InputField>(true).text = "hello Ann";
                footer.OnSendButtonPressed();
                Assert.True(session.RunUntil(() => Shown<MessageCell>(tab).Length == 2, 5));
                // The received line must come first and the reply second, both on screen and in
                // the stored thread below.
                Assert.Equal(new[] { "hi there", "hello Ann" }, Shown<MessageCell>(tab).Select(Text));
                Assert.Equal("hello Ann", ann.Await(6204)["text"].ToString());
                // Server state is read under World.Sync, the lock the other tests also take when
                // they change the world.
                lock (session.Server.World.Sync)
                {
                    // Single fails unless exactly one thread exists, so the reply must not have
                    // opened a second one.
                    MessageThread thread = session.Server.World.Threads.Values.Single();
                    Assert.Equal(new[] { "hi there", "hello Ann" }, thread.Messages.Select(m => m.Text));
                    // The tap marked Ann's message read.
                    Assert.True(thread.Messages[0].Read);
                }
            }
        }
    }
}
