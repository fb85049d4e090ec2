/*
 * Request that names one inbox thread by id under the message-read command.
 */
namespace net.fendenor.ginrummy
{
	public class InboxMessageReadRequest : GinRummyRequest
	{
		public long threadId;
		public InboxMessageReadRequest()
		{
			command = ProtocolConstants.InboxMessageReadCommand;
		}
	}
}
