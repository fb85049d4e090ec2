/*
 * Asks for one thread's messages; unlike most requests here, the constructor takes the thread id.
 */
namespace net.fendenor.ginrummy
{
	public class InboxMessageThreadContentRequest : GinRummyRequest
	{
		public long threadId;
		public InboxMessageThreadContentRequest(long threadId)
		{
			command = ProtocolConstants.InboxMessageThreadContentCommand;
			this.threadId = threadId;
		}
	}
}
