/*
 * Response carrying the gifts listed in a gift-gained reply.
 */
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftGainedResponse : GinRummyResponse
    {
        public GiftGainedModel[] gifts;
    }
}
