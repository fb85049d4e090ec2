/*
 * Ready-to-start request whose isReady flag the constructor sets to true.
 */
namespace net.fendenor.ginrummy
{
    public class ReadyToStartRequest : GinRummyRequest
    {
        public bool isReady;

		public ReadyToStartRequest()
		{
			isReady = true;
			command = ProtocolConstants.readyToStartCommand;
		}
    }
}
