/*
 * Single inbox message: text, sender and recipient uids, thread id, long timestamps, sender name
 * and lockedUntil.
 */
namespace net.fendenor.ginrummy
{
	public class InboxMessageReceiveResponse : GinRummyResponse
	{
		public string text;
		public long fromUid;
		public long toUid;
		public long threadId;
		public long receivedDate;
		public string fromName;
		public long lockedUntil;
	}
}
