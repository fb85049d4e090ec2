/*
 * Join request for the room id the constructor receives.
 */
namespace net.fendenor.ginrummy
{
	public class JoinRoomRequest : GinRummyRequest
	{
		public int room;

		public JoinRoomRequest(int roomId)
		{
			command = ProtocolConstants.JoinRoomCommand;
			room = roomId;
		}
	}
}
