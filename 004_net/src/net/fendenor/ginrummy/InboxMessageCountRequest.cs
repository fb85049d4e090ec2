/*
 * Request with no fields that carries only the inbox-message-count command code.
 */
namespace net.fendenor.ginrummy
{
    public class InboxMessageCountRequest : GinRummyRequest
	{
		public InboxMessageCountRequest()
		{
			command = ProtocolConstants.InboxMessageCountCommand;
		}
	}
}
