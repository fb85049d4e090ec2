/*
 * Three game phases; PLAYING is 0 and so the default.
 */
namespace net.fendenor.ginrummy
{
    public enum OnGoingGameState
    {
        PLAYING,
        WAITING_MELD,
        PREPARING_NEXT_ROUND
    };
}
