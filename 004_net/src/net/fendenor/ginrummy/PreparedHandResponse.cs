/*
 * Prepared-hand reply that wraps a PreparedHand parameter block.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class PreparedHandResponse : GinRummyResponse
	{
		public PreparedHand parameters;
	}
}
