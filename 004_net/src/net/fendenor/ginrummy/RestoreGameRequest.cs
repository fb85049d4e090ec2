/*
 * Request with no fields that carries only the restore-game command code.
 */
namespace net.fendenor.ginrummy
{
	public class RestoreGameRequest : GinRummyRequest
	{
		public RestoreGameRequest()
		{
			command = ProtocolConstants.RestoreGameCommand;
		}
	}
}
