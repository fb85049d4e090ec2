namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Lines of text of which one is picked at random.
    /// </summary>
    public static class GinRummyTexts
    {
        /// <summary>
        /// Chat lines the opponent says when ready to start.
        /// </summary>
        public static readonly string[] GspRandomIMReadyChatStrings =
        {
            "I'm ready!",
            "Ready when you are!",
            "Let's play!",
            "Good luck!",
            "Let's go!"
        };

        /// <summary>
        /// Shown on the meld screen when a lost game ends the player's win streak.
        /// </summary>
        public static readonly string[] WinStreakBroken =
        {
            "Your winning streak is over.\nStart a new one in the next game!",
            "Streak broken!\nWin the next game to start again!",
            "So close!\nBuild a new winning streak next game!"
        };
    }
}
