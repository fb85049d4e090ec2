/*
 * Cheat-command request whose independent boolean flags select the cheat actions; several may be
 * set together.
 */
namespace net.fendenor.ginrummy
{
	public class CheatRequest : GinRummyRequest
	{
		public bool winGame;
		public bool winTournament;
		public bool loseTournament;
		public bool addChests;
		public bool refreshChests;

		public CheatRequest()
		{
			command = ProtocolConstants.cheatCommand;
		}
	}
}
