namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Command numbers of the requests that name theirs here rather than as a literal; the numbers
    /// are those of ProtocolConstants.
    /// </summary>
    public static class SystemCommand
    {
        public const int TOURNAMENT_LEAVE = ProtocolConstants.TournamentLeaveCommand;
        public const int TOURNAMENT_PLAY_NOW_CANCEL = ProtocolConstants.TournamentPlayNowCancelCommand;
    }
}
