namespace net.fendenor.ginrummy
{

    /// <summary>
    /// Tabs of the friends panel; the Leaderboard ones are leaderboard views.
    /// </summary>
    public enum FriendTabType
    {
        LeaderboardTop25,
        LeaderboardFriend,
        LeaderboardDaily,
        Friend,
        LeaderboardTournament
    }
}
