/*
 * Deck-exhausted notice carrying the next round number as an unsigned value.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class DeckFinishResponse : GinRummyResponse
	{
		public uint nextRound;
	}
}
