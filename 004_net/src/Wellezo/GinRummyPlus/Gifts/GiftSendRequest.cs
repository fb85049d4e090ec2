/*
 * Request naming the target user and the gift to send. Only the gift's id is copied from the
 * model, together with the send command.
 */
using net.fendenor.ginrummy;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftSendRequest : GinRummyRequest
    {
        public long targetUid;
        public int giftId;
        
        public GiftSendRequest(long uid, GiftModel gift)
        {
            command = ProtocolConstants.GiftSendCommand;
            targetUid = uid;
            giftId = gift.id;
        }
    }
}
