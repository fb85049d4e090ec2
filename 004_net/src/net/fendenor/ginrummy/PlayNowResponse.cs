/*
 * Play-now reply; an error_code of 99 marks server maintenance.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class PlayNowResponse : GinRummyResponse
	{
		public const int ERROR_SERVER_MAINTENANCE = 99;
	}
}
