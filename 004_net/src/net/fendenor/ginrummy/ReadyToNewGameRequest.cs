/*
 * Request with no fields that carries only the ready-to-new-game command code.
 */
namespace net.fendenor.ginrummy
{
	public class ReadyToNewGameRequest : GinRummyRequest
	{
		public ReadyToNewGameRequest()
		{
			command = ProtocolConstants.ReadyToNewGameCommand;
		}
	}
}
