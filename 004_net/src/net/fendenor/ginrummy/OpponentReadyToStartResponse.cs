/*
 * Notice with no fields, telling the client the opponent is ready to start.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class OpponentReadyToStartResponse : GinRummyResponse
	{
	}
}
