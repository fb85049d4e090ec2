/*
 * Pass request that names its turn through turnId under the pass command.
 */
namespace net.fendenor.ginrummy
{
    public class PassRequest : GinRummyRequest
    {
        public int turnId;
        
        public PassRequest()
        {
            command = ProtocolConstants.passCommand;
        }
    }
}
