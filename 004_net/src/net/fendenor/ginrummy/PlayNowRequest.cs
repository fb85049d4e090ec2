/*
 * Request with no fields that carries only the play-now command code.
 */
namespace net.fendenor.ginrummy
{
	public class PlayNowRequest : GinRummyRequest
	{
		public PlayNowRequest()
		{
			command = ProtocolConstants.playNowCommand;
		}
	}
}
