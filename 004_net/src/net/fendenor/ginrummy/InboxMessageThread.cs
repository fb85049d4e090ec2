/*
 * Represents one conversation with a friend. It is built from a thread listing, from a newly
 * received message, or from a bare friend as a placeholder. The two response constructors remove
 * the matched friend from the caller's friendsWithoutThreads list, so once every thread is built,
 * that list holds only friends with no conversation.
 */
using System;
using System.Collections.Generic;
using net.fendenor.gaminglib.util;
using strange.extensions.context.api;

namespace net.fendenor.ginrummy
{
	public class InboxMessageThread 
    {
        public Friend friend;
        public long threadId;
        public int unreadCount;
        public List<InboxMessage> sortedMessages;
        public long latestMessageDate;
        public DateTime lockedUntil;

        public InboxMessageThread(InboxMessageSingleThreadResponse response, UserModel userModel, List<Friend> friendsWithoutThreads)
        {
            friend = userModel.friends.Find(f => f.uid == response.toUid);
            friendsWithoutThreads.Remove(friend);
            threadId = response.threadId;
            unreadCount = response.unreadCount;
            sortedMessages = new List<InboxMessage>();
            latestMessageDate = response.latestMessageDate;
            lockedUntil = CommonUtil.GetDateTimeFromUnixTimestamp(response.lockedUntil);
        }

        /// <summary>
        /// Placeholder for a friend with no server thread yet, marked with MOCK_THREAD_ID and no
        /// unread messages.
        /// </summary>
        public InboxMessageThread(Friend friend)
        {
            this.friend = friend;
            this.threadId = InboxMessageModel.MOCK_THREAD_ID;
            this.unreadCount = 0;
            this.sortedMessages = new List<InboxMessage>();
        }

        public InboxMessageThread(InboxMessageReceiveResponse response, UserModel userModel, List<Friend> friendsWithoutThreads)
        {
            // A received message may be sent by or to the current user, so the friend is whichever
            // side is not the user.
            var friendUid = response.toUid != userModel.user.uid ? response.toUid : response.fromUid;
            friend = userModel.friends.Find(f => f.uid == friendUid);
            friendsWithoutThreads.Remove(friend);
            threadId = response.threadId;
            sortedMessages = new List<InboxMessage>();
        }

        /// <summary>
        /// True while lockedUntil is later than the current UTC time. The friend and receive
        /// constructors leave lockedUntil at DateTime.MinValue, so those threads report false.
        /// </summary>
        public bool DidReachDailyMessageLimit()
        {
            return lockedUntil.CompareTo(DateTime.UtcNow) == 1;
        }
    }
}
