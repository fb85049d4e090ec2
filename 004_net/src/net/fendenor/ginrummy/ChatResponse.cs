/*
 * Incoming chat message, with the sender's uid and name nested in a small struct.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class ChatResponse : GinRummyResponse
	{
		[Serializable]
		public struct FromUser
		{
			public long uid;
			public string name;
		}
		
		public string message;
		public FromUser fromUser;
	}
}
