namespace net.fendenor.ginrummy
{
	/// <summary>
	/// Command 6202.
	/// </summary>
	public class InboxMessageThreadsRequest : GinRummyRequest
	{
		public InboxMessageThreadsRequest()
		{
			command = ProtocolConstants.InboxMessageThreadsCommand;
		}
	}
}
