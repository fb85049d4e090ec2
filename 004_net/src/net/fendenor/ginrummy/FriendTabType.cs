namespace net.fendenor.ginrummy
{

    /// <summary>
    /// Tabs of the friends panel; three are leaderboard views.
    /// </summary>
    public enum FriendTabType
    {
        LeaderboardTop25,
        LeaderboardFriend,
        LeaderboardDaily,
        Friend
    }
}
