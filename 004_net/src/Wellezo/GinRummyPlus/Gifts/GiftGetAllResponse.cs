/*
 * Response carrying the GiftAllModel entries that GiftManager.SetGifts turns into its gift list.
 */
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftGetAllResponse : GinRummyResponse
    {
        public GiftAllModel[] gifts;
    }
}
