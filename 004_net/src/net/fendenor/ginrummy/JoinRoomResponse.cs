/*
 * Room-join reply carrying a room id.
 */
namespace net.fendenor.ginrummy
{
	public class JoinRoomResponse : GinRummyResponse
	{
		public int roomId;
	}
}
