/*
 * Add-friend request that names a user by id under its command code.
 */
namespace net.fendenor.ginrummy
{
	public class AddFriendRequest : GinRummyRequest
	{
		public string userId;

		public AddFriendRequest()
		{
			command = ProtocolConstants.addFriendCommand;
		}
	}
}
