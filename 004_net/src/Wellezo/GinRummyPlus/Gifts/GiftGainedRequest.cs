/*
 * Request whose only set field is the gift-gained protocol command.
 */
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftGainedRequest : GinRummyRequest
    {
        public GiftGainedRequest()
        {
            command = ProtocolConstants.GiftGainedCommand;
        }
    }
}
