/*
 * Game phases numbered by position, from InGame at 0 to InPvPLoop at 15.
 */
namespace Wellezo.Metrics.Analytics
{
    public enum GamePhase
    {
        InGame,
        InMainMenu,
        InLevelSelection,
        InLoading,
        InDialog,
        InCoreLoop,

        /// <summary>
        /// A member inserted anywhere but the end shifts every later value, for example InPvPLoop
        /// would move from 15 to 16.
        /// </summary>
        InAppStartLoading,
        InAppResumeLoading,
        InStoreDialog,
        InChatDialog,
        InTradeDialog,
        InLeagueDialog,
        InLeaderboardDialog,
        InMatchmakingDialog,
        InEndOfGameDialog,

        InPvPLoop,
    }
}
