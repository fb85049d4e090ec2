/*
 * Thread-list reply; each thread entry records a recipient uid, the thread id, an unread count,
 * the latest message date and a lockedUntil value.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class InboxMessageThreadsResponse : GinRummyResponse
	{
		public List<InboxMessageSingleThreadResponse> messageThreads;
	}
	
	[Serializable]
	public class InboxMessageSingleThreadResponse
	{
    	public long toUid;
    	public long threadId;
		public int unreadCount;
		public long latestMessageDate;
		public long lockedUntil;
	}
}
