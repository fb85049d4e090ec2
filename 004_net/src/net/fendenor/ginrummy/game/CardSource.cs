/*
 * Where a picked card came from, with explicit codes: PILE -1, DECK 1.
 */
namespace net.fendenor.ginrummy.game
{
    public enum CardSource
    {
        PILE = -1,
        DECK = 1
    }
}
