/*
 * Request with no fields that carries only the user-update command code.
 */
namespace net.fendenor.ginrummy
{
	public class UserUpdateRequest : GinRummyRequest
	{
		public UserUpdateRequest()
		{
			command = ProtocolConstants.userUpdateCommand;
		}
	}
}
