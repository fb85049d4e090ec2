/*
 * Request with no fields that carries only the inbox command code.
 */
namespace net.fendenor.ginrummy
{
	public class InboxRequest : GinRummyRequest
	{
		public InboxRequest()
		{
			command = ProtocolConstants.InboxCommand;
		}
	}
}
