/*
 * Receives card throws and picks; picks also carry their CardSource.
 */
namespace net.fendenor.ginrummy.game
{
    public interface IHandListener
    {
        void CardThrow(Card card);

        void CardPick(Card card, CardSource source);
    }
}
