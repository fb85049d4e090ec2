using System.Linq;
using System.Text.Json.Nodes;
using GinRummy.GameServer;
using net.fendenor.ginrummy;
using UnityEngine.UI;
using Xunit;

namespace GinRummy.Tests
{
    /// <summary>J24 private messages.</summary>
    public class InboxTests : GameTest
    {
        [Fact]
        public void AFriendsMessageOpensAThreadAndTheFooterSendsTheReply()
        {
            session.LoginAsGuest();
            using (OtherPlayer ann = new OtherPlayer(session, "Ann"))
            {
                ann.BecomeFriends();
                // Opening the inbox asks for the friends, the threads and the day's message count.
                InboxContextView scene = session.AddView<InboxContextView>();
                session.AddView<InboxView>(scene);
                InboxMessageModel messages = session.Get<InboxMessageModel>();
                Assert.True(session.RunUntil(() => messages.Available && messages.maxMessagesPerDay == World.MaxMessagesPerDay, 5));

                JsonObject text = new JsonObject();
                text["toUid"] = session.ServerAccount().Uid;
                text["text"] = "hi there";
                ann.Send(6201, text);
                InboxMessageThread thread = null;
                Assert.True(session.RunUntil(() => (thread = messages.sortedThreads.FirstOrDefault()) != null, 5));
                Assert.Equal(ann.Uid, thread.friend.uid);
                Assert.Equal("hi there", thread.sortedMessages.Single().text);
                Assert.Equal(1, messages.unreadCount);

                MessageFooterView footer = session.AddView<MessageFooterView>();
                session.RunFor(0.05);
                footer.OnActive();
                session.Get<net.fendenor.ginrummy.signals.InboxMessageThreadSelectedSignal>().Dispatch(thread.threadId);
                footer.GetComponentInChildren<InputField>(true).text = "hello Ann";
                footer.OnSendButtonPressed();
                Assert.True(session.RunUntil(() => thread.sortedMessages.Count == 2, 5));
                Assert.True(thread.sortedMessages.Last().fromMe);
                Assert.Equal("hello Ann", thread.sortedMessages.Last().text);
                lock (session.Server.World.Sync)
                {
                    Assert.Equal(new[] { "hi there", "hello Ann" }, session.Server.World.Threads[thread.threadId].Messages.Select(m => m.Text));
                }
            }
        }
    }
}
