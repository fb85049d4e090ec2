/*
 * Invite request that names the target user by id under the invite command.
 */
namespace net.fendenor.ginrummy
{
	public class InviteUserRequest : GinRummyRequest
	{
		public string userId;
		
		public InviteUserRequest()
		{
			command = ProtocolConstants.inviteUserCommand;
		}
	}
}
