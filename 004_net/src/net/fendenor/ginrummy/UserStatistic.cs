/*
 * Per-user round statistics: played, won, undercuts and safe totals, all unsigned.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class UserStatistic
	{
		public uint roundPlayed;
		public uint roundWin;
		public uint undercut;
		public uint maxSafe;
		public ulong totalSafe;
		public uint safeWinCount;
	}
}
