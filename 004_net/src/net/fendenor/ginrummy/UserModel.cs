/*
 * Keeps the signed-in player's state in memory: the User record, payment info, feature flags, A/B
 * tests, streak counters and the friend lists used by the lobby and friends screens. LoadUser or
 * UpdateUser copies server User data into one long-lived User instance, and UpdateStatistics
 * copies the statistics fields separately. The friend methods filter by last-seen score, sort by
 * activity, append invitable Facebook friends and dispatch FriendListUpdatedSignal on adds and
 * removals. Reset clears the session fields on logout, and many getters expect user, features or
 * config to be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fabric.Crashlytics;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Wellezo.GinRummyPlus;

namespace net.fendenor.ginrummy
{
    public class UserModel
    {
        public const int losingStreakWithKnockLimit = 3;
        /// <summary>
        /// Maximum number of times CanSendFriendRequest lets one user id appear in
        /// sentFriendshipInvitations; once an id is listed twice, further requests to it are
        /// refused.
        /// </summary>
        private const int friendshipInvitationLimit = 2;

        /// <summary>
        /// Prefix of the PlayerPrefs key for the locally stored email; GetEmailKey appends the user
        /// id to it.
        /// </summary>
        private const string emailKey = "EmailKey";

        [Inject]
        public FriendListUpdatedSignal friendListUpdatedSignal { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        public User user; //Authenticated user, with level, tier, exp etc.
        public PaymentInfo paymentInfo;
        /// <summary>
        /// -1 means no completed level; HasCompletedLevel treats any value of 0 or less as none.
        /// </summary>
        public int completedLevel = -1;
        public long completedLevelEventId;
        public bool isUserSecondConnection; //This is for restart
        public bool isUserNewAmongAllPlatforms;
        public bool welcomeDisplayed;
        public List<ABTest> abTests;
        public int winningStreak;
        public int losingStreak;
        public int unreadMessages; // This property holds unread message count.

        public List<FacebookUser> invitableFriends;

        public Features features; //Features with visibility and rules for user
        public LockedFeatures lockedFeatures; //Features with visibility and "reason/message" details.
        public string httpLoginUserId;
        public FriendsData friendsData;
        public int losingStreakWithKnock = 0;
        public bool didShowLosingStreakNotification = false;
        public bool didRequestUserStatistics = false; // if we request user statistics once, we do not request again while app is running
        public UserAgreement userAgreement;
        public bool didShowPrivateTableCardInFrontOnCarousel;
        public ConfigData config; // Config data holds whether have permission to see chests and chests animation etc.
        public List<Friend> friends = new List<Friend>();
        /// <summary>
        /// includedFriends and excludedFriends are rebuilt from friends on each call to
        /// ExcludeFriendsLastSeenOlderThan60Days.
        /// </summary>
        public List<Friend> includedFriends = new List<Friend>();
        public List<Friend> excludedFriends = new List<Friend>();
        public List<string> unsendableFriends = new List<string>();
        /// <summary>
        /// Holds one entry per sent invitation, so an id may repeat; CanSendFriendRequest counts
        /// the repeats, and Reset clears the list.
        /// </summary>
        public List<string> sentFriendshipInvitations = new List<string>();
        /// <summary>
        /// Reused between log calls; LogExcludedFriends empties it by setting Length to 0 instead
        /// of allocating a new builder.
        /// </summary>
        private StringBuilder excludedFriendsStringBuilder = new StringBuilder();
        public string firstUserFunnelId;
        public bool isPermissionRequested; // Facebook write permission was asked for once already.

        private bool _hasWinStreakRecoverChance;
        /// <summary>
        /// True only when the flag is set and a recover response is stored, so setting the flag
        /// alone has no effect until winStreakShowRecoverResponse arrives.
        /// </summary>
        public bool HasWinStreakRecoverChance
        {
            get
            {
                return winStreakShowRecoverResponse != null && _hasWinStreakRecoverChance;
            }
            set
            {
                _hasWinStreakRecoverChance = value;
            }
        }
        public WinStreakShowRecoverResponse winStreakShowRecoverResponse;
        /// <summary>
        /// Streak value that was last animated; ShouldAnimateWinStreak stays false while
        /// user.winLoseCount equals it.
        /// </summary>
        public int latestAnimatedWinStreak;
        private bool shouldAnimateWinStreak;
        /// <summary>
        /// Example: flag true, winLoseCount 3 and latestAnimatedWinStreak 2 give true; once
        /// latestAnimatedWinStreak is set to 3 it gives false until the count changes. Counts below
        /// 2 never animate.
        /// </summary>
        public bool ShouldAnimateWinStreak
        {
            get
            {
                return shouldAnimateWinStreak &&
                       user != null &&
                       user.winLoseCount >= 2 &&
                       user.winLoseCount != latestAnimatedWinStreak;
            }
            set { shouldAnimateWinStreak = value; }
        }

        #region Profile Properties
        public bool IsFriendsReceived;
        public bool IsMessagesRequested;
        #endregion

        public PurchaseModel purchaseModel;

        /// <summary>
        /// Keeps the existing User instance when there is one and overwrites its fields, so code
        /// holding a reference to user sees the new values; a fresh User is created only when none
        /// exists yet.
        /// </summary>
        public void LoadUser(User user)
        {
            if (this.user == null)
            {
                this.user = new User();
            }
            this.UpdateUser(user);
        }

        public bool IsMe(long uid)
        {
            return this.user != null && uid.Equals(user.uid);
        }

        /// <summary>
        /// Needs user to be non-null, as LoadUser ensures; this overload does not create it.
        /// </summary>
        public void UpdateUser (User newUser)
        {
            UpdateUser (user, newUser);
        }

        /// <summary>
        /// Copies only the statistics fields that the static UpdateUser leaves alone, so a
        /// statistics response can refresh them without touching chips or level. user must be
        /// non-null.
        /// </summary>
        public void UpdateStatistics(User newUser)
        {
            user.statistics = newUser.statistics;
            user.gameCount = newUser.gameCount;
            user.winCount = newUser.winCount;
            user.ginCount = newUser.ginCount;
            user.biggestWin = newUser.biggestWin;
            user.memberSince = newUser.memberSince;
        }

        /// <summary>
        /// Copies the server-sent fields from newUser into user one by one; statistics and game
        /// counts are left to UpdateStatistics. It is also called with a Friend as the target, to
        /// build the player's own leaderboard row.
        /// </summary>
        public static void UpdateUser(User user, User newUser)
        {
            user.uid = newUser.uid;
            user.name = newUser.name;
            user.chips = newUser.chips;
            user.gems = newUser.gems;
            user.level = newUser.level;
            user.levelGroup = newUser.levelGroup;
            user.exp = newUser.exp;
            user.totalExp = newUser.totalExp;
            user.status = newUser.status;
            user.last_seen = newUser.last_seen;
            user.isInPrivate = newUser.isInPrivate;
            user.accessories = newUser.accessories;
            user.isOnFire = newUser.isOnFire;
            user.winLoseCount = newUser.winLoseCount;
            user.giftId = newUser.giftId;
            user.giftValidTill = newUser.giftValidTill;
            // Stamped with the local seconds since app start instead of a value from newUser,
            // marking when the gift data was last received.
            user.latestGiftTimeUpdate = UnityEngine.Time.realtimeSinceStartup;
            user.giftSenderName = newUser.giftSenderName;
            user.giftSender = newUser.giftSender;
        }

        /// <summary>
        /// Clears session state on logout. paymentInfo gets a new empty instance instead of null,
        /// so CanSeeDoubleCoinsOffer can still read paymentInfo.is_paid. features, friendsData,
        /// invitableFriends and the win-streak fields are not touched here.
        /// </summary>
        public void Reset()
        {
            user = null;
            lockedFeatures = null;
            isUserSecondConnection = false;
            paymentInfo = new PaymentInfo();
            isUserNewAmongAllPlatforms = false;
            abTests = null;
            httpLoginUserId = null;
            winningStreak = 0;
            losingStreak = 0;
            sentFriendshipInvitations.Clear();
            losingStreakWithKnock = 0;
            didShowLosingStreakNotification = false;
            userAgreement = null;
            didShowPrivateTableCardInFrontOnCarousel = false;
            isPermissionRequested = false;
            config = null;
            completedLevelEventId = 0;
            ResetCompletedLevel();
            ResetFriends();
        }

        public void ResetCompletedLevel()
        {
            completedLevel = -1;
        }

        public bool HasCompletedLevel()
        {
            return completedLevel > 0;
        }
        
        public void ResetFriends()
        {
            IsFriendsReceived = false;
            if (friends != null)
                friends.Clear();
        }

        /// <summary>
        /// True while the full friend list has not arrived but a friendsData summary has, so counts
        /// such as GetNumberOfOnlineFriends come from the summary.
        /// </summary>
        public bool UseFriendsData()
        {
            return !IsFriendsReceived && friendsData != null;
        }

        /// <summary>
        /// Both getters return the live friends list, not a copy, so a caller that modifies the
        /// result changes the model.
        /// </summary>
        public List<Friend> GetFriendListForLeaderBoard()
        {
            return friends;
        }

        public List<Friend> GetFriendList()
        {
            return friends;
        }
        
        /// <summary>
        /// Splits friends by GetLastSeenDateSortScore: a score of exactly 5 goes to excludedFriends
        /// and any other score to includedFriends. Both lists are cleared first, so repeated calls
        /// do not duplicate entries.
        /// </summary>
        public void ExcludeFriendsLastSeenOlderThan60Days()
        {
            includedFriends.Clear();
            excludedFriends.Clear();
            foreach (Friend friend in friends)
            {
                if (friend.GetLastSeenDateSortScore() == 5)
                    excludedFriends.Add(friend);
                else
                    includedFriends.Add(friend);
            }
            LogExcludedFriends();
        }

        private void LogExcludedFriends()
        {
            if (excludedFriends == null || excludedFriends.Count == 0)
                return;
            
            // The logged text looks like "ExcludedFriends : 12, 34, " with a trailing separator.
            excludedFriendsStringBuilder.Length = 0;
            excludedFriendsStringBuilder.Append("ExcludedFriends : ");
            for (var i = 0; i < excludedFriends.Count; i++)
            {
                var friend = excludedFriends[i];
                excludedFriendsStringBuilder.Append(friend.uid + ", ");
            }
            logger.I(excludedFriendsStringBuilder.ToString());
        }

        /// <summary>
        /// With no argument it sorts friends in place and skips the last-seen score; with a list it
        /// sorts that list in place and adds each friend's GetLastSeenDateSortScore.
        /// </summary>
        public void SortFriendList(List<Friend> listToSort = null)
        {
            bool simpleSort = false;
            if (listToSort == null)
            {
                listToSort = friends;
                simpleSort = true;
            }
            // Higher scores sort first, since the comparer returns yScore - xScore. Example: x in
            // a table and online scores 1100 and y only online scores 100, so the result is -1000
            // and x comes first. In the simple sort the +1 for the larger last_seen only settles
            // ties, because the flag weights are 100 or more.
            listToSort.Sort((Friend x, Friend y) => {
                int xScore = 0;
                int yScore = 0;
                if (x.isInTournament) xScore += 2000;
                if (y.isInTournament) yScore += 2000;
                if (x.isInTable) xScore += 1000;
                if (y.isInTable) yScore += 1000;
                if (x.online) xScore += 100;
                if (y.online) yScore += 100;
                if (!simpleSort)
                {
                    xScore += x.GetLastSeenDateSortScore();
                    yScore += y.GetLastSeenDateSortScore();
                }
                if (y.last_seen < x.last_seen) yScore += 1;
                else if (y.last_seen > x.last_seen) xScore += 1;

                return yScore - xScore;
            });
        }

        /// <summary>
        /// Returns includedFriends itself when the user is a guest, when there are no invitable
        /// friends, or when the included list already reaches MAX_FRIEND_COUNT. Otherwise it
        /// returns a new list with invitable entries appended after the sorted friends. user must
        /// be set.
        /// </summary>
        public List<Friend> GetSortedFriendListWithInvitables()
        {
            ExcludeFriendsLastSeenOlderThan60Days();
            SortFriendList(includedFriends);
            if (user.IsGuest)
                return includedFriends;
            if (invitableFriends == null || invitableFriends.Count == 0 || includedFriends.Count >= GinRummyConstants.MAX_FRIEND_COUNT)
                return includedFriends;

            var set = new List<Friend>(includedFriends);
            // Add up to 100 invitable friends
            for (int i = 0; i < invitableFriends.Count; ++i)
            {
                var newInvitableFriend = Friend.CreateInvitableFriend(invitableFriends[i]);
                set.Add(newInvitableFriend);
                // Checked after each add, so a list that started below MAX_FRIEND_COUNT stops at
                // exactly that count.
                if (set.Count >= GinRummyConstants.MAX_FRIEND_COUNT)
                {
                    break;
                }
            }
            return set;
        }

        /// <summary>
        /// Works on a copy of friends plus a Friend built from user through the static UpdateUser,
        /// so the stored list is unchanged. Sorted by chips, highest first; equal chips compare as
        /// 0 and List.Sort does not keep their order.
        /// </summary>
        public List<Friend> GetFriendListSortedByChipsIncludingMe()
        {
            List<Friend> result = new List<Friend>(friends);
            Friend me = new Friend();
            UpdateUser(me, user);
            result.Add(me);
            result.Sort((Friend x, Friend y) => {
                if (y.chips > x.chips) return 1;
                if (y.chips < x.chips) return -1;
                return 0;
            });
            return result;
        }

        /// <summary>
        /// Uses the summary count while UseFriendsData is true, and otherwise counts the online
        /// entries in friends.
        /// </summary>
        public int GetNumberOfOnlineFriends()
        {
            if (UseFriendsData())
            {
                return friendsData.onlineCount;
            }

            int friendCount = friends.Count;
            int onlineCount = 0;
            for (int indx = 0; indx < friendCount; indx++)
            {
                if (friends[indx].online)
                    onlineCount++;
            }
            return onlineCount;
        }

        public bool IsGuestAndDoesNotHaveAnyFriends()
        {
            return user != null && user.IsGuest && (friends == null || friends.Count == 0);
        }

        /// <summary>
        /// Matches by comparing uid.ToString() with the given string. It removes only the first
        /// match and dispatches Removed only when something was removed.
        /// </summary>
        public void RemoveFriendWithUserId(string friendUserId)
        {
            if (friends == null)
            {
                return;
            }

            var friendIndx = -1;
            for (var i = 0; i < friends.Count; i++)
            {
                if (string.Equals(friends[i].uid.ToString(), friendUserId))
                {
                    friendIndx = i;
                    break;
                }
            }

            if (friendIndx != -1)
            {
                friends.RemoveAt(friendIndx);
                friendListUpdatedSignal.Dispatch(FriendsPanelController.FriendStatusChange.Removed, friendUserId);
            }
        }

        /// <summary>
        /// With the limit of 2, an id with zero or one earlier entry passes and an id listed twice
        /// is refused.
        /// </summary>
        public bool CanSendFriendRequest(string inviteUserId)
        {
            var requestCount = 0;
            for (var i = 0; i < sentFriendshipInvitations.Count; i++)
            {
                if (string.Equals(inviteUserId, sentFriendshipInvitations[i]))
                {
                    requestCount++;
                }
            }

            return requestCount < friendshipInvitationLimit;
        }

        /// <summary>
        /// Appends without looking for an existing uid, then dispatches Added with the uid as a
        /// string.
        /// </summary>
        public void AddFriend(Friend friend)
        {
            friends.Add(friend);
            friendListUpdatedSignal.Dispatch(FriendsPanelController.FriendStatusChange.Added, friend.uid.ToString());
        }

        /// <summary>
        /// Linear search that returns the first friend with that uid, or null when there is none or
        /// friends is null.
        /// </summary>
        public Friend GetFriendWithUserId(long uid)
        {
            if (friends == null)
            {
                return null;
            }

            for (var i = 0; i < friends.Count; i++)
            {
                var friend = friends[i];
                if (friend.uid == uid)
                {
                    return friend;
                }
            }

            return null;
        }

        /// <summary>
        /// Built with FindAll on each read, so it is a new list and changes to it do not affect
        /// friends.
        /// </summary>
        public List<Friend> FacebookFriends
        {
            get { return friends.FindAll((Friend f) => f.IsGuest == false); }
        }

        /// <summary>
        /// True when the user's level reaches the feature's minimum_level and the private table is
        /// not yet active. It reads user.level, so user must be set once features is.
        /// </summary>
        public bool CanSeePrivateTableOffer
        {
            get { return (features != null && features.private_table != null
                && user.level >= features.private_table.rules.minimum_level
                && features.private_table.active == false); }
        }

        /// <summary>
        /// The level bounds are inclusive: with min_level 5 and max_level 20, levels 5 through 20
        /// qualify, and only while paymentInfo says the user has not paid.
        /// </summary>
        public bool CanSeeDoubleCoinsOffer
        {
            get
            {
                return features != null && features.double_coins != null
                                        && features.double_coins.active
                                        && user.level >= features.double_coins.rules.min_level
                                        && user.level <= features.double_coins.rules.max_level
                                        && !paymentInfo.is_paid;
            }
        }

        /// <summary>
        /// order is 1-based, so order 1 gives index 0; -1 is returned when the feature is missing.
        /// </summary>
        public int DoubleCoinsItemIndex
        {
            get
            {
                return features != null && features.double_coins != null ? features.double_coins.order - 1 : -1;
            }
        }

        /// <summary>
        /// Negative uids are treated as guest accounts.
        /// </summary>
        public static bool IsGuest(long uid)
        {
            return uid < 0;
        }

        /// <summary>
        /// Needs features and features.private_table to be set before it is called.
        /// </summary>
        public bool ShouldSelectPrivateTable()
        {
            return !didShowPrivateTableCardInFrontOnCarousel &&
                   (features.private_table.active || features.private_table.trial.active);
        }

        /// <summary>
        /// The first A/B test named "tournament" decides: group 1 enables it and any other group
        /// disables it; no such test, or no tests at all, gives false.
        /// </summary>
        public bool IsTournamentEnabledForUser()
        {
            if (abTests == null)
            {
                return false;
            }

            int abTestCount = abTests.Count;
            for (int i = 0; i < abTestCount; ++i)
            {
                ABTest try_tournament = abTests[i];
                if ("tournament".Equals(try_tournament.name))
                {
                    return (try_tournament.group == 1);
                }
            }
            return false;
        }

        /// <summary>
        /// With no config it logs a custom Crashlytics exception and returns long.MaxValue, so a
        /// bet compared against this minimum does not qualify.
        /// </summary>
        public long GetMinimumBetForChestFeature()
        {
            if (config == null)
            {
                Crashlytics.RecordCustomException("GetMinimumBetForChestFeature", "Failed to get min_bet_for_chest value, config is empty.", string.Empty);
                return long.MaxValue;
            }
            return config.min_bet_for_chest;
        }

        /// <summary>
        /// With no signed-in user, UserId is empty and the key is the bare prefix.
        /// </summary>
        public string GetEmailKey()
        {
            return emailKey + UserId;
        }

        /// <summary>
        /// Prefers the email on user. When that is empty it falls back to the value saved in
        /// PlayerPrefs under the per-user key, and it returns an empty string when neither exists
        /// or no user is loaded.
        /// </summary>
        public string GetEmail()
        {
            if (user == null)
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(user.email))
            {
                return user.email;
            }

            string key = GetEmailKey();
            return PlayerPrefs.GetString(key, string.Empty);
        }

        public bool CanSeeChests
        {
            get
            {
                return config != null && user != null && user.level >= config.min_level_for_chest;
            }
        }

        public string UserId
        {
            // A uid of 0 counts as no user, just like a null user, and gives an empty string.
            get
            {
                if (user != null && user.uid != 0)
                {
                    return user.uid.ToString();
                }

                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Holds three strings describing the context of a purchase; UserModel keeps one in
    /// purchaseModel, which Reset leaves unchanged.
    /// </summary>
    public class PurchaseModel
    {
        public string trigger;
        public string purpose;
        public string reason;

        public PurchaseModel(string trigger, string purpose, string reason)
        {
            this.trigger = trigger;
            this.purpose = purpose;
            this.reason = reason;
        }
    }
}
