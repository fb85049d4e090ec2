/*
 * Request whose only set field is the get-all-gifts protocol command.
 */
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftGetAllRequest : GinRummyRequest
    {
        public GiftGetAllRequest()
        {
            command = ProtocolConstants.GiftGetAllCommand;
        }
    }
}
