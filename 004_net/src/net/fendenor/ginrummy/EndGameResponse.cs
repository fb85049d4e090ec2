/*
 * Game-end reply: winner, safe-win flag, earned chest, per-round results, game id and
 * nextGameTime.
 */
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class EndGameResponse : GinRummyResponse
	{
		public int nextGameTime;
		public string winner;
		public bool winSafe;
		public UserChest earnedChest;
		public List<RoundResult> roundResults;
		public int gameId;
	}
}
