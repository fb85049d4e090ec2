using System;
using net.fendenor.gaminglib.network;
namespace net.fendenor.ginrummy
{
	public class GinRummyResponse : Response
	{
		public int command;
		public string command_name;
		public int error_code;
		/// <summary>
		/// Set by the server on messages it replays together after a reconnection; the client then
		/// skips their animations.
		/// </summary>
		public bool inBatch;

		/// <summary>
		/// What is left of a span of seconds that the server counted from when this message
		/// arrived; negative once the span has passed.
		/// </summary>
		public int CalculateRemainingSeconds(int seconds)
		{
			return seconds - (int)(DateTime.Now - receiveTime).TotalSeconds;
		}

		/// <summary>
		/// Any nonzero error_code counts as failure.
		/// </summary>
		public override bool isSuccess()
		{
			return error_code == 0;
		}
	}
}
