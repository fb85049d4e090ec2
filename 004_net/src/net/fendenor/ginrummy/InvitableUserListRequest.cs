/*
 * Request with no fields that asks for the invitable-user list.
 */
namespace net.fendenor.ginrummy
{
	public class InvitableUserListRequest : GinRummyRequest
	{
		public InvitableUserListRequest()
		{
			command = ProtocolConstants.invitableUserCommand;
		}
	}
}
