/*
 * Fetches leaderboard data through a callback and reports the seconds left for the daily board.
 */
using System;

namespace net.fendenor.ginrummy.leaderboard
{
    public interface ILeaderboardService
    {
        void FetchLeaderboard(Action<LeaderboardResponse> callback);
        long GetRemainingSecondsForDailyLeaderboard();
    }
}
