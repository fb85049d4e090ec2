/*
 * Counts reply with separate inboxCount and messageCount totals.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class InboxCountResponse : GinRummyResponse
	{
		public int inboxCount;
		public int messageCount;
	}
}
