/*
 * Gift-send reply with no fields beyond the base response.
 */
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftSendResponse : GinRummyResponse
    {
        
    }
}
