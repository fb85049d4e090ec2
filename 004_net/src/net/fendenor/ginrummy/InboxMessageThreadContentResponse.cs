/*
 * Thread-content reply: the thread id plus its messages, each a plain record holding recipient and
 * sender uids, a read flag, text and a long date.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	[Serializable]
    public class InboxMessageThreadContentResponse : GinRummyResponse
	{
		public long threadId;
		public List<InboxMessageSingleMessageResponse> messages;
	}
	
	[Serializable]
	public class InboxMessageSingleMessageResponse
	{
    	public long toUid;
    	public long fromUid;
    	public bool isRead;
		public string text;
		public long messageDate;
	}
}
