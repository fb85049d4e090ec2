/*
 * Reply to a friendship request from userId; result takes accept, which is 1, or reject, which is
 * 0.
 */
namespace net.fendenor.ginrummy
{
	public class IncomingFriendshipReplyRequest : GinRummyRequest
	{
		public const int accept = 1;
		public const int reject = 0;
		public string userId;
		public int result;

		public IncomingFriendshipReplyRequest()
		{
			command = ProtocolConstants.incomingFriendshipReplyCommand;
		}
	}
}
