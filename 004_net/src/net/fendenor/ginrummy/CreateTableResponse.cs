/*
 * Table-creation reply whose constants name error_code values: no room, already seated, bet range,
 * too few chips and maintenance.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class CreateTableResponse : GinRummyResponse
	{
		public const int ERROR_NO_ROOM = 1;
		public const int ERROR_ALREADY_IN_TABLE = 2;
		public const int ERROR_BET_RANGE = 3;
		public const int ERROR_NOT_ENOUGH_CHIPS = 4;
		public const int ERROR_SERVER_MAINTENANCE = 99;
	}
}
