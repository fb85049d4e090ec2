/*
 * Table info from the server. Typed checks read its tableState and tableType strings,
 * AmountToSafeChips derives a value from the bet, and GetGameScore builds a points label from the
 * game-type index.
 */
using System;

namespace net.fendenor.ginrummy
{
	[Serializable]
	public class Table
	{
		private const string ServerTableStateGameStarting = "GAME_STARTING";
		private const string ServerTableStateGameStarted = "GAME_STARTED";
		private const string ServerTableStateGameEnd = "GAME_END";
		private const string ServerTableStateClosed = "CLOSED";
		/// <summary>
		/// Points for each game-type index; indexes wrap, so 4 maps to 100 and 5 maps to 50.
		/// </summary>
		private static readonly int[] GameTypeArray = {100, 50, 10, 1};
		private const string TypeTournament = "TOURNAMENT";
		private const string TypeStandard = "STANDARD";
		
		public long bet;
		public int gameType;
		public int tableId;
		public string tableState;
		public int gameStartTime;
		public int safeChips;
		public bool isPrivate;
		public bool isOnlyGin;
		public string tableType;

		public long AmountToSafeChips
		{
			// Integer division: a bet of 25 gives 2, and any bet from 0 to 9 gives 0.
			get { return bet / 10; }
		}

		public string GetGameScore()
		{
			// Yields text such as "50 POINTS" when gameType is 1.
			return string.Format("{0} {1}", GetGameType(gameType), "POINTS");
		}

		public static int GetGameType(int index)
		{
			// A negative index returns 0; any other index uses the remainder, so 6 % 4 = 2 gives
			// 10.
			if (index >= 0) return GameTypeArray[index % GameTypeArray.Length];
			return 0;
		}

		public bool IsClosed
		{
			// string.Equals accepts null, so a null tableState makes every state check here false
			// rather than throwing.
			get { return string.Equals(tableState, ServerTableStateClosed); }
		}

		public bool IsStarting
		{
			get { return string.Equals(tableState, ServerTableStateGameStarting); }
		}

		public bool IsStarted
		{
			get { return string.Equals(tableState, ServerTableStateGameStarted); }
		}

		public bool IsGameEnd
		{
			get { return string.Equals(tableState, ServerTableStateGameEnd); }
		}

		public bool IsTournament
		{
			// Exact, case-sensitive match; a null tableType is neither tournament nor standard.
			get { return string.Equals(tableType, TypeTournament); }
		}

		public bool IsStandard
		{
			get { return string.Equals(tableType, TypeStandard); }
		}
	}
}
