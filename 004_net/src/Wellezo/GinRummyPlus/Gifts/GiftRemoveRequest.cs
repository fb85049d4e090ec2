/*
 * Request whose only set field is the gift-remove protocol command.
 */
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftRemoveRequest : GinRummyRequest
    {
        public GiftRemoveRequest()
        {
            command = ProtocolConstants.GiftRemoveCommand;
        }
    }
}
