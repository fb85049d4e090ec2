/*
 * Table-join reply carrying seat position, room, table info, spectator and player lists, any
 * ongoing game, time-bonus state and win/lose streak data.
 */
using System;
using System.Collections.Generic;
using net.fendenor.ginrummy.tournament;
using net.fendenor.gaminglib.build;
using Wellezo.GinRummyPlus;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class JoinTableResponse : GinRummyResponse
	{
		public int position;
		public int roomId;
		public Table tableInfo;
		public List<User> spectators;
		public List<User> players;
		public OngoingGame game;
		public uint timeBonusRemainingTime;
		public uint timeBonusStage;
		public WinStreakData winLoseInfo;
	}
}
