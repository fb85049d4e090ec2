/*
 * Profile request that names the user by userId.
 */
namespace net.fendenor.ginrummy
{
	public class UserProfileRequest : GinRummyRequest
	{
		public string userId;
		
		public UserProfileRequest()
		{
			command = ProtocolConstants.userProfileCommand;
		}
	}
}
