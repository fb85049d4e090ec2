namespace net.fendenor.ginrummy.popup
{
    /// <summary>
    /// How the last tournament game ended, as kept in GameModel.LastTournamentGameResult until
    /// the tournament scene has shown it.
    /// </summary>
    public static class GameEndType
    {
        public const int NO_ENDING = 0;
        public const int WON_GAME_TOURNAMENT_SCENE = 1;
        public const int LOST_GAME_TOURNAMENT_SCENE = 2;
    }
}
