using System;
using System.Collections.Generic;
using System.Linq;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using strange.extensions.context.api;
using UnityEngine;

namespace net.fendenor.ginrummy
{
	public class InboxMessageModel 
    {
        private const string UserDidCheckMessagesPlayerPrefsKey = "UserDidCheckMessagesPlayerPrefsKey";
        
        public bool Available { get { return available; } }

        public const long NOT_IDENTIFIED_THREAD_ID = -3;
        public const long NO_MESSAGE_THREAD_ID = -2;
        public const long MOCK_THREAD_ID = -1;

        [Inject]
        public UserModel UserModel { get; set; }
        [Inject]
        public InboxMessageThreadContentAvailableSignal InboxMessageThreadContentAvailableSignal { get; set; }
        [Inject]
        public InboxMessageModelAvailableSignal InboxMessageModelAvailableSignal { get; set; }
        [Inject]
        public InboxMessageReceiveSignal InboxMessageReceiveSignal { get; set; }
        [Inject]
        public LoginSuccessSignal LoginSuccessSignal { get; set; }

        public List<InboxMessageThread> sortedThreads;
        public List<Friend> friendsWithoutThreads;
        public InboxMessageThread mockThread;
        public int unreadCount;
        public int maxMessagesPerDay;
        public IncompleteInboxMessage incompleteMessage;
        public bool shouldOpenMessages = false;
        public bool shouldCheckDeeplink = true;

        private bool available;

        /// <summary>
        /// Runs once per login: while Available is true later responses are ignored until
        /// OnLoginSuccess calls Reset.
        /// </summary>
        public void Update(InboxMessageThreadsResponse response)
        {
            if (Available)
            {
                return;
            }
            LoginSuccessSignal.AddListener(OnLoginSuccess);

            // First modify the data.
            sortedThreads = new List<InboxMessageThread>();
            // Copy of the friend list; each thread constructor removes its friend, leaving friends
            // with no conversation.
            friendsWithoutThreads = UserModel.friends.ToArray().ToList();

            foreach(var messageThread in response.messageThreads)
            {
                var friend = UserModel.friends.Find(f => f.uid == messageThread.toUid);
                // Threads with someone no longer in the friend list are dropped.
                if(friend == null)
                {
                    continue;
                }
                var newThread = new InboxMessageThread(messageThread, UserModel, friendsWithoutThreads);
                sortedThreads.Add(newThread);
            }
            // Descending by latest message date, so the newest conversation comes first.
            sortedThreads.Sort((x, y) => x.latestMessageDate.CompareTo(y.latestMessageDate) * -1);
            available = true;

            // Then send signal.
            InboxMessageModelAvailableSignal.Dispatch(); 
        }

        public void AddThreadMessages(InboxMessageThreadContentResponse response)
        {
            // Assumes the thread exists; an unknown threadId makes thread null and this throws.
            var thread = GetThreadById(response.threadId);
            foreach(var message in response.messages)
            {
                var newMessage = new InboxMessage(message, UserModel);
                thread.sortedMessages.Add(newMessage);
            }
            thread.sortedMessages.Sort((x, y) => x.messageDate.CompareTo(y.messageDate));
            InboxMessageThreadContentAvailableSignal.Dispatch(response.threadId);
        }

        public void AddNewMessage(InboxMessageReceiveResponse response)
        {
            var thread = GetThreadById(response.threadId);
            var hasCreatedNewThread = false;
            if(thread == null)
            {
                thread = new InboxMessageThread(response, UserModel, friendsWithoutThreads);
                sortedThreads.Add(thread);
                hasCreatedNewThread = true;
            }

            var message = new InboxMessage(response, UserModel);
            // Messages are only appended when the thread's history was already loaded or the
            // thread is new; otherwise only counters and date move, and the full history arrives
            // later.
            if(thread.sortedMessages.Count > 0 || hasCreatedNewThread)
            {
                thread.sortedMessages.Add(message);
                thread.sortedMessages.Sort((x, y) => x.messageDate.CompareTo(y.messageDate));
                unreadCount ++;
                thread.unreadCount ++;
                thread.latestMessageDate = message.messageDate;

            }
            else
            {
                unreadCount ++;
                thread.unreadCount ++;
                thread.latestMessageDate = message.messageDate;
            }

            // Only our own sends carry the daily lock time back to the thread.
            if (message.fromMe)
            {
                thread.lockedUntil = message.lockedUntil;
            }

            // We should update the date of this message thread, and get it to the front.
            sortedThreads.Sort((x, y) => x.latestMessageDate.CompareTo(y.latestMessageDate) * -1);
            InboxMessageReceiveSignal.Dispatch(thread, message);
        }

        public InboxMessageThread GetThreadById(long threadId)
        {
            // The mock thread lives outside sortedThreads, so it is checked first.
            if(threadId == MOCK_THREAD_ID)
            {
                return mockThread;
            }
            foreach(var thread in sortedThreads)
            {
                if(thread.threadId == threadId)
                {
                    return thread;
                }
            }
            return null;
        }

        public void RemoveThreadWithFriendUid(string friendUserId)
        {
            if (!Available)
            {
                return;
            }
            for(var i = 0; i < sortedThreads.Count; i++)
            {
                var thread = sortedThreads[i];
                // Friend uids are compared by their string form against the given id; only the
                // first match is removed.
                if(thread.friend.uid.ToString().Equals(friendUserId))
                {
                    sortedThreads.Remove(thread);
                    break;
                }
            }
        }

        private void OnLoginSuccess(LoginType type, LoginResponse response)
        {
            // One-shot listener: a new login clears the cached inbox so the next response rebuilds
            // it.
            LoginSuccessSignal.RemoveListener(OnLoginSuccess);
            Reset();
        }

        public void Reset()
        {
            available = false;
            sortedThreads = null;
            friendsWithoutThreads = null;
            mockThread = null;
            unreadCount = 0;
            maxMessagesPerDay = 0;
        }
        
        /// <summary>
        /// PlayerPrefs returns 0 for a missing key, so a fresh install reads as not checked.
        /// </summary>
        public static bool DidUserCheckMessagesOnce()
        {
            var didCheck = PlayerPrefs.GetInt(UserDidCheckMessagesPlayerPrefsKey);
            return didCheck == 1;
        }

        public static void UserDidCheckMessages()
        {
            PlayerPrefs.SetInt(UserDidCheckMessagesPlayerPrefsKey, 1);
        }
	}
}
