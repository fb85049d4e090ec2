using System.Linq;
using System.Text.Json.Nodes;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>J24 private messages.</summary>
    public class InboxTests : GameTest
    {
        private static T[] Shown<T>(TabView tab) where T : EnhancedUI.EnhancedScroller.EnhancedScrollerCellView
        {
            return tab.GetComponentsInChildren<T>().Where(cell => cell.active).ToArray();
        }

        private static string Text(MessageCell cell)
        {
            return ((TMPro.TextMeshProUGUI)GameSession.GetField(cell, "messageText")).text;
        }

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

                // The inbox as its scene holds it: the view with its tab controller, and the
                // message tab among its tabs. Opening it asks for the friends and the threads.
                InboxContextView scene = session.AddView<InboxContextView>();
                InboxView inbox = session.AddView<InboxView>(scene);
                MessageTab tab = (MessageTab)GameSession.GetField(inbox, "messageTabView");
                GameSession.SetField(tab, "type", TabView.TabType.MESSAGE);
                // Its cell prefabs are UI objects.
                ((MessageFriendCell)GameSession.GetField(tab, "threadCellPrefab")).gameObject.AddComponent<RectTransform>();
                ((MessageCell)GameSession.GetField(tab, "messageCellPrefab")).gameObject.AddComponent<RectTransform>();
                TabController tabs = inbox.gameObject.AddComponent<TabController>();
                session.RunFor(0.05);
                tabs.SelectTab(tab);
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
                Assert.Equal(new[] { "hi there", "hello Ann" }, Shown<MessageCell>(tab).Select(Text));
                Assert.Equal("hello Ann", ann.Await(6204)["text"].ToString());
                lock (session.Server.World.Sync)
                {
                    MessageThread thread = session.Server.World.Threads.Values.Single();
                    Assert.Equal(new[] { "hi there", "hello Ann" }, thread.Messages.Select(m => m.Text));
                    // The tap marked Ann's message read.
                    Assert.True(thread.Messages[0].Read);
                }
            }
        }
    }
}
