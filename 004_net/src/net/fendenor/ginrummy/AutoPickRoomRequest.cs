/*
 * Request with no fields that carries only the auto-pick-room command code.
 */
namespace net.fendenor.ginrummy
{
	public class AutoPickRoomRequest : GinRummyRequest
	{
		public AutoPickRoomRequest ()
		{
			command = ProtocolConstants.autoPickRoomCommand;
		}
	}
}
