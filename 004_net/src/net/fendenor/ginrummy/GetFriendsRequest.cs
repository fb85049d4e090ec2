/*
 * Request with no fields that asks for the friends list by command code.
 */
namespace net.fendenor.ginrummy
{
	public class GetFriendsRequest : GinRummyRequest
	{
		
		public GetFriendsRequest()
		{
			command = ProtocolConstants.GetFriendsCommand;
		}
	}
}
