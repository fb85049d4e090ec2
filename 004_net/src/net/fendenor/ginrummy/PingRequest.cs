/*
 * Ping request carrying a double t value under the ping command code.
 */
namespace net.fendenor.ginrummy
{
	public class PingRequest : GinRummyRequest
	{
		public double t;

		public PingRequest()
		{
			command = ProtocolConstants.pingCommand;
		}
	}
}
