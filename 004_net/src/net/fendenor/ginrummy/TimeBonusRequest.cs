/*
 * Time-bonus request carrying an unsigned interval value.
 */
namespace net.fendenor.ginrummy
{
	public class TimeBonusRequest : GinRummyRequest
	{
		public uint interval;

		public TimeBonusRequest()
		{
			command = ProtocolConstants.timeBonusCommand;
		}
	}
}
