/*
 * Request with no fields that carries only the inbox-count command code.
 */
namespace net.fendenor.ginrummy
{
	public class InboxCountRequest : GinRummyRequest
	{
		public InboxCountRequest()
		{
			command = ProtocolConstants.InboxCountCommand;
		}
	}
}
