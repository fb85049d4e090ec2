/*
 * Response describing a received gift: the gift id, the sender and target uids, the sender name
 * and a ready-message flag.
 */
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftReceivedResponse : GinRummyResponse
    {
        public int giftId;
        public long senderUid;
        public long targetUid;
        public bool isReadyMessage;
        public string senderName;
    }
}
