/*
 * Readonly record of the last play sent: the thrown card, the request and the pile last picked
 * from; the constructor replaces the -1 initializer.
 */
using net.fendenor.ginrummy.game;

namespace net.fendenor.ginrummy
{
    public class LastPlayRequest
    {
        public readonly Card thrownCard;
        public readonly PlayRequest request;
        public readonly int lastPickedFromPile = -1;

        public LastPlayRequest(Card card, PlayRequest request, int lastPicked)
        {
            this.thrownCard = card;
            this.request = request;
            this.lastPickedFromPile = lastPicked;
        }
    }
}
