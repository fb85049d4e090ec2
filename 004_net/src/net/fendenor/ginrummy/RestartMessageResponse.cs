/*
 * Restart reply that wraps a RestartMessage parameter block.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class RestartMessageResponse : GinRummyResponse
	{
		public RestartMessage parameters;
	}
}
