/*
 * Inbox send request that carries text for a recipient uid under its command code.
 */
namespace net.fendenor.ginrummy
{
	public class InboxMessageSendRequest : GinRummyRequest
	{
		public long toUid;
		public string text;
		public InboxMessageSendRequest()
		{
			command = ProtocolConstants.InboxMessageSendCommand;
		}
	}
}
