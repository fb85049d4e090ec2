/*
 * Holds fixed server-style JSON replies as string constants: one for joining a table, one for
 * finishing a round and one for starting a game.
 */
namespace net.fendenor.ginrummy
{
	public class TutorialJsonResponses
	{
		/// <summary>
		/// Join reply: two players with negative uids in positions 0 and 1, the local seat at
		/// position 1, a table bet of 2500 and safeChips of 500.
		/// </summary>
		public const string joinTableResponseString = "{\"command\":2001,\"command_name\":\"SERVER_JOIN_TABLE\",\"error_code\":0,\"players\":[{\"uid\":-999,\"name\":\"Alex T.\",\"chips\":24606,\"level\":16,\"country\":null,\"levelGroup\":\"Hitman\",\"exp\":54,\"status\":3,\"last_seen\":1461671093000,\"statistics\":{\"roundPlayed\":893,\"roundWin\":146,\"undercut\":15,\"maxSafe\":1200,\"totalSafe\":9726,\"safeWinCount\":41},\"position\":0},{\"uid\":-1001,\"name\":\"Guest\",\"chips\":34565,\"level\":17,\"country\":null,\"levelGroup\":\"Hitman\",\"exp\":72,\"status\":0,\"last_seen\":1461671805000,\"statistics\":{\"roundPlayed\":1007,\"roundWin\":229,\"undercut\":12,\"maxSafe\":401,\"totalSafe\":18049,\"safeWinCount\":87},\"position\":1}],\"spectators\":[],\"tableInfo\":{\"tableId\":4209,\"gameType\":0,\"bet\":2500,\"tableState\":\"GAME_STARTING\",\"gameStartTime\":10,\"safeChips\":500},\"position\":1,\"roomId\":3,\"game\":null,\"timeBonusStage\":0,\"timeBonusRemainingTime\":0}";

		/// <summary>
		/// Round finish: scores 0 and 109 with type GIN. The second hand lays all its cards in
		/// three valid piles, while the first keeps ten left cards that sum to 80.
		/// </summary>
		public const string roundFinishResponseString = "{\"command\":4005,\"command_name\":\"CLIENT_ROUND_FINISH\",\"error_code\":0,\"roundResult\":{\"scores\":{\"scores\":[0,109],\"scoreType\":\"GIN\"},\"hands\":[{\"validPiles\":[],\"leftCards\":[4,31,33,9,49,23,50,35,52,39],\"removedCards\":[],\"sum\":80},{\"validPiles\":[{\"attachedCards\":[],\"sequenceType\":1,\"cards\":[1,2,3]},{\"attachedCards\":[],\"sequenceType\":1,\"cards\":[18,19,20,21]},{\"attachedCards\":[],\"sequenceType\":0,\"cards\":[38,12,51]}],\"leftCards\":[],\"removedCards\":[],\"sum\":0}],\"meltUser\":1620908404852450},\"nextRound\":600}";

		/// <summary>
		/// Game start: a ten-card user hand, 31 cards in the stack, one discarded card and
		/// safeChips of 306.
		/// </summary>
		public const string startGameResponseString = "{\"command\":4000,\"command_name\":\"CLIENT_GAME_START\",\"error_code\":0,\"userHand\":[51,38,18,19,21,2,3,13,35,46],\"desktop\":{\"stackCount\":31,\"discardedCards\":[37],\"topCard\":12},\"gameId\":42586,\"roundId\":1,\"tableId\":4213,\"safeChips\":306}";
	}
}
