/*
 * Serializable tournament standing of one friend, with a helper that wraps a user and a win count
 * as an entry.
 */
using System;

namespace net.fendenor.ginrummy.tournament
{
    [Serializable]
    public class TournamentFriend
    {
        public long totalChipWins;
        public int  maxWinsCount;
        public int  currentWinsCount;
        /// <summary>
        /// True only when the wins equal StepSize exactly.
        /// </summary>
        public bool IsWinner => currentWinsCount == TournamentConstants.StepSize;
        public bool isOnBestRecord;
        public User info;
        
        public static TournamentFriend GetPlayerAsTournamentFriend(User user, int winCount)
        {
            var friend = new TournamentFriend
            {
                currentWinsCount = winCount,
                info = user,
            };

            return friend;
        }
    }
}
