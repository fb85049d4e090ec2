/*
 * Inbox reply carrying collectable coin entries and a list of processed items.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class InboxResponse : GinRummyResponse
	{
		public List<CollectCoinsData> inbox;
		public List<ProcessedItem> processedItems;
	}
}
