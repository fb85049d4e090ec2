/*
 * Request with no fields that asks for online friends by command code.
 */
namespace net.fendenor.ginrummy
{
	public class GetOnlineFriendsRequest : GinRummyRequest
	{
		
		public GetOnlineFriendsRequest()
		{
			command = ProtocolConstants.GetOnlineFriendsCommand;
		}
	}
}
