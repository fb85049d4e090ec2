/*
 * Remove-friend request that names the friend by userId.
 */
namespace net.fendenor.ginrummy
{
	public class RemoveFriendRequest : GinRummyRequest
	{
		public string userId;
		public RemoveFriendRequest()
		{
			command = ProtocolConstants.removeFriendCommand;
		}
	}
}
