/*
 * Pass reply carrying a user uid.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class PassResponse : GinRummyResponse
	{
		public long uid;
	}
}
