/*
 * Holds the player's tournament progress and the current tournament's details. UpdateUserInfo and
 * UpdateTournamentDetails fill them from server responses, and Reset clears the progress. Derived
 * properties compute the step, the remaining lives, and which currency the entry and the reward
 * use. Setting RemainingTime or Friends also records Time.realtimeSinceStartup, so the age of
 * those values can be known. IsActive depends on IsTournamentEnabledForUser at the moment
 * UpdateTournamentDetails runs, so that flag has to be set first.
 */
using System;
using UnityEngine;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentModel
    {
        private int userTournamentId;
        private int winsCount;
        private int lostCount;
        private int pointsToWin;
        private string gameWinType;
        private int tournamentId;
        private long tournamentStartDate;
        private long tournamentEndDate;
        private long tournamentJoinDate;
        private long remainingTime;
        private long startingChips;
        private int startingGems;
        private long chipsToEarn;
        private int gemsToEarn;
        private TournamentState state;
        private TournamentGiftModel[] giftSteps;
        private TournamentWaypoint[] waypoints;
        private TournamentClaimedGift claimedGift;
        private TournamentFriend[] friends;
        private int bestRecord;

        public float LatestRemainingTimeUpdate { get; private set; }
        
        public float LatestFriendsRetrieveTime { get; private set; }

        /// <summary>
        /// -1 means that no previous session count has been stored; Reset puts it back to -1.
        /// </summary>
        private int previousSessionWinCount = -1;
        public bool HasUpdateForFriendList { get; set; }

        public int PreviousSessionWinCount
        {
            get { return previousSessionWinCount; }
            set { previousSessionWinCount = value; }
        }

        public bool IsActive { get; private set; }
        /// <summary>
        /// Writable from outside and read only by UpdateTournamentDetails, when it decides
        /// IsActive.
        /// </summary>
        public bool IsTournamentEnabledForUser { private get; set; }

        /// <summary>
        /// Resets progress to not started. It leaves the win type, the tournament id, the dates,
        /// the gift steps, the waypoints and the claimed gift as they were. friends is cleared
        /// through the field, so LatestFriendsRetrieveTime and HasUpdateForFriendList stay
        /// unchanged, while the RemainingTime setter still stamps its update time.
        /// </summary>
        public void Reset()
        {
            IsActive = false;
            userTournamentId = 0;
            WinsCount = 0;
            LostCount = 0;
            PointsToWin = 0;
            RemainingTime = 0;
            startingChips = 0;
            startingGems = 0;
            ChipsToEarn = 0;
            GemsToEarn = 0;
            friends = null;
            BestRecord = 0;
            PreviousSessionWinCount = -1;
            State = TournamentState.IsNotStarted;
        }

        /// <summary>
        /// Copies each progress field from the server info, which must not be null. The status goes
        /// through SetState, so a status it does not recognise keeps the previous state.
        /// </summary>
        public void UpdateUserInfo(UserTournamentInfo newInfo)
        {
            UserTournamentId = newInfo.userTournamentId;
            WinsCount = newInfo.winsCount;
            LostCount = newInfo.lostCount;
            ChipsToEarn = newInfo.chipsToEarn;
            GemsToEarn = newInfo.gemsToEarn;
            GiftSteps = newInfo.giftSteps;
            startingChips = newInfo.startingChips;
            startingGems = newInfo.startingGems;
            BestRecord = newInfo.bestRecord;
            TournamentJoinDate = newInfo.createTime;
            SetState(newInfo.status);
        }

        /// <summary>
        /// The tournament counts as active only when details exist, pointsToWin is non-zero and
        /// time remains, and even then only if it is enabled for the user. In every other case
        /// IsActive is false and the earlier detail fields are kept.
        /// </summary>
        public void UpdateTournamentDetails(TournamentDetails details)
        {
            // may not exist or already expired
            IsActive = false;
            if (details != null && details.pointsToWin != 0 && details.remainingTime > 0)
            {
                // The detail fields are stored even when the user is not enabled, so a false
                // IsActive does not mean that they are empty.
                IsActive = IsTournamentEnabledForUser;
                GameWinType = details.gameWinType;
                TournamentId = details.tournamentId;
                TournamentStartDate = details.tournamentStartDate;
                TournamentEndDate = details.tournamentEndDate;
                PointsToWin = details.pointsToWin;
                RemainingTime = details.remainingTime;
            }
        }

        /// <summary>
        /// Maps exact, case-sensitive status strings to TournamentState. Any other value leaves the
        /// state unchanged, and a null status throws at Equals.
        /// </summary>
        public void SetState(string status)
        {
            if (status.Equals("ACTIVE"))
            {
                state = TournamentState.Active;
            }
            else if (status.Equals("WON"))
            {
                state = TournamentState.Won;
            }
            else if (status.Equals("LOST"))
            {
                state = TournamentState.Lost;
            }
            else if (status.Equals("CANCELED"))
            {
                state = TournamentState.Canceled;
            }
            else if (status.Equals("NOTSTARTED"))
            {
                state = TournamentState.IsNotStarted;
            }
            else if (status.Equals("LOW_LEVEL"))
            {
                state = TournamentState.LowLevel;
            }
        }

        /// <summary>
        /// Returns the first gift for the given step that is unclaimed and still has time left. It
        /// returns null when nothing matches or when no gifts are stored.
        /// </summary>
        public TournamentGiftModel GetGiftModel(int step)
        {
            if (giftSteps == null || giftSteps.Length == 0) return null;
            foreach (var t in giftSteps)
            {
                if (step == t.step && !t.isClaimed && t.remainingTime > 0)
                {
                    return t;
                }
            }

            return null;
        }

        public bool IsPlayerTournamentActive
        {
            get { return State == TournamentState.Active; }
        }

        public bool IsPlayerTournamentWon
        {
            get { return State == TournamentState.Won; }
        }

        public bool IsPlayerTournamentLost
        {
            get { return State == TournamentState.Lost; }
        }

        public bool IsPlayerTournamentNotStarted
        {
            get { return State == TournamentState.IsNotStarted; }
        }

        /// <summary>
        /// The win count capped at TournamentConstants.StepSize. For example, if StepSize were 5,
        /// seven wins would give step 5.
        /// </summary>
        public int CurrentStep
        {
            get
            {
                return Mathf.Min(WinsCount, TournamentConstants.StepSize);
            }
        }

        public TournamentState State
        {
            get { return state; }
            set { state = value; }
        }

        public string GameWinType
        {
            get { return gameWinType; }
            set { gameWinType = value; }
        }

        public int TournamentId
        {
            get { return tournamentId; }
            set { tournamentId = value; }
        }

        public long TournamentStartDate
        {
            get { return tournamentStartDate; }
            set { tournamentStartDate = value; }
        }

        public long TournamentEndDate
        {
            get { return tournamentEndDate; }
            set { tournamentEndDate = value; }
        }

        public long TournamentJoinDate
        {
            get { return tournamentJoinDate; }
            set { tournamentJoinDate = value; }
        }

        /// <summary>
        /// Three minus the losses, with no clamping: 0 losses give 3, and 4 losses give -1.
        /// </summary>
        public int RemainingLives
        {
            get
            {
                return 3 - LostCount;
            }
        }

        /// <summary>
        /// Each set stamps LatestRemainingTimeUpdate with realtimeSinceStartup, so the age of the
        /// stored server value is known.
        /// </summary>
        public long RemainingTime
        {
            get { return remainingTime; }
            set
            {
                LatestRemainingTimeUpdate = Time.realtimeSinceStartup;
                remainingTime = value;
            }
        }

        public int WinsCount
        {
            get { return winsCount; }
            set { winsCount = value; }
        }

        public int UserTournamentId
        {
            get { return userTournamentId; }
            set { userTournamentId = value; }
        }

        public int LostCount
        {
            get { return lostCount; }
            set { lostCount = value; }
        }

        public TournamentGiftModel[] GiftSteps
        {
            get { return giftSteps; }
            set { giftSteps = value; }
        }

        public long ChipsToEarn
        {
            get { return chipsToEarn; }
            set { chipsToEarn = value; }
        }

        public TournamentWaypoint[] Waypoints
        {
            get { return waypoints; }
            set { waypoints = value; }
        }

        public TournamentClaimedGift ClaimedGift
        {
            get { return claimedGift; }
            set { claimedGift = value; }
        }

        public int GemsToEarn
        {
            get { return gemsToEarn; }
            set { gemsToEarn = value; }
        }

        public long StartingAmount
        {
            get { return StartingCurrency == Currency.Chip ? startingChips : startingGems; }
        }

        /// <summary>
        /// Chips when startingChips is positive, otherwise gems. That includes the case where both
        /// are zero, which reads as Gem with a StartingAmount of 0.
        /// </summary>
        public Currency StartingCurrency
        {
            get { return startingChips > 0 ? Currency.Chip : Currency.Gem; }
        }

        public long AmountToEarn
        {
            get { return CurrencyToEarn == Currency.Chip ? chipsToEarn : gemsToEarn; }
        }

        /// <summary>
        /// The same rule applied to the reward: a chipsToEarn of 500 gives Chip and an AmountToEarn
        /// of 500, while a chipsToEarn of 0 falls back to Gem and gemsToEarn.
        /// </summary>
        public Currency CurrencyToEarn
        {
            get { return chipsToEarn > 0 ? Currency.Chip : Currency.Gem; }
        }

        public int PointsToWin
        {
            get { return pointsToWin; }
            set { pointsToWin = value; }
        }

        /// <summary>
        /// Setting the list clears HasUpdateForFriendList and stamps LatestFriendsRetrieveTime,
        /// even when the value is null.
        /// </summary>
        public TournamentFriend[] Friends
        {
            get { return friends; }
            set
            {
                HasUpdateForFriendList = false;
                LatestFriendsRetrieveTime = Time.realtimeSinceStartup;
                friends = value;
            }
        }

        public int BestRecord
        {
            get { return bestRecord; }
            set { bestRecord = value; }
        }
    }
}
