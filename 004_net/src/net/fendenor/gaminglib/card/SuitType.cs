namespace net.fendenor.gaminglib.card
{
    /// <summary>
    /// Suits from CLUB up to HEART, alternating black and red so a suit-sorted hand alternates
    /// colours. The default value 0 is no suit, which marks an empty slot.
    /// </summary>
    public enum SuitType
    {
        CLUB = 1,
        DIAMOND = 2,
        SPADE = 3,
        HEART = 4
    }
}
