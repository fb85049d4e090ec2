/*
 * Incoming emoticon id, with the sender's uid and name nested in a small struct.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class EmoticonResponse : GinRummyResponse
	{
		[Serializable]
		public struct FromUser
		{
			public long uid;
			public string name;
		}
		
		
		public int id;
		public FromUser fromUser;
	}
}
