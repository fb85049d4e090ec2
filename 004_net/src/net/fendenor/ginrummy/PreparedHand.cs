/*
 * Prepared-hand parameters, all kept as raw strings, round and lastSeen included.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class PreparedHand
	{
		public string preparedHandType;
		public string lastSeen;
		public string round;
		public string givenHandType;
	}
}
