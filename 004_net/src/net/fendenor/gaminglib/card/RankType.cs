namespace net.fendenor.gaminglib.card
{
    /// <summary>
    /// Ranks as their face values, ace low: ACE is 1 and KING is 13.
    /// </summary>
    public enum RankType
    {
        ACE = 1,
        TWO,
        THREE,
        FOUR,
        FIVE,
        SIX,
        SEVEN,
        EIGHT,
        NINE,
        TEN,
        JACK,
        QUEEN,
        KING
    }
}
