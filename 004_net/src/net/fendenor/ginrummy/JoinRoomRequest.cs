namespace net.fendenor.ginrummy
{
	/// <summary>
	/// Command 1001.
	/// </summary>
	public class JoinRoomRequest : GinRummyRequest
	{
		public int room;

		public JoinRoomRequest(int roomId)
		{
			command = 1001;
			room = roomId;
		}
	}
}
