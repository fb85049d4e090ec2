/*
 * Play notice: source, user uid, thrown card, meld flag and auto-play count.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class PlayResponse : GinRummyResponse
	{
		public int from;
		public long uid;
		public int throwCard;
		public bool isMelded;
		public int autoPlayCount;
	}
}
