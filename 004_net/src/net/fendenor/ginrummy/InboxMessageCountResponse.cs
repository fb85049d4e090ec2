/*
 * Message-count reply that gives a count together with a per-day message maximum.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
    public class InboxMessageCountResponse : GinRummyResponse
	{
		public int count;
		public int maxMessagesPerDay;
	}
}
