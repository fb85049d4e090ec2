/*
 * Ten feedback kinds numbered 0 to 9 in order: five WINNER_ cases, four LOSER_ layoff cases, then
 * UNDERCUT. Inserting a value renumbers the ones after it.
 */
namespace net.fendenor.ginrummy
{
    public enum FeedbackType
    {
        WINNER_FIRST_SET,
        WINNER_SECOND_SET,
        WINNER_THIRD_SET,
        WINNER_ONE_CARD_LEFT,
        WINNER_LESS_THAN_FIVE,
        LOSER_ONE_LAYOFF,
        LOSER_TWO_LAYOFF,
        LOSER_THREE_LAYOFF,
        LOSER_MORE_THAN_THREE,
        UNDERCUT
    }
}
