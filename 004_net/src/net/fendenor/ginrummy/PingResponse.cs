/*
 * Ping reply carrying a double t value.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class PingResponse : GinRummyResponse
	{
		public double t;
	}
}
