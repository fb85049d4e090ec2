/*
 * Table-creation request carrying game type, bet, privacy and gin-only settings to the server.
 */
namespace net.fendenor.ginrummy
{
	public class CreateTableRequest : GinRummyRequest
	{
		public int gameType;
		public long bet;
		public bool isPrivate;
		public bool isOnlyGin;

		public CreateTableRequest()
		{
			command = ProtocolConstants.createTableCommand;
		}
	}
}
