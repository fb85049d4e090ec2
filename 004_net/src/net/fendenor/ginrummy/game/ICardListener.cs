/*
 * Receives the begin, move and end of a card drag.
 */
namespace net.fendenor.ginrummy.game
{
    public interface ICardListener
    {
        void BeginDrag(Card card);

        void Drag(Card card);

        void EndDrag(Card card);
    }
}
