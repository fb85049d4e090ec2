/*
 * Notice that user data changed, where place names the cause. Each Is property is an exact,
 * case-sensitive match of place against one constant, except IsRewardedAd, which looks for a
 * substring.
 */
using System;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class UserInfoChangeResponse : GinRummyResponse
    {
        public const string GAME_START = "GAME_START";
        /// <summary>
        /// The string value differs from the constant's name, so compare with the constant and not
        /// a hand-typed string.
        /// </summary>
        public const string LEVEL_UP = "LEVEL_CHANGE";
        public const string GAME_END = "GAME_END";
        public const string TIME_BONUS = "TIME_BONUS";
        public const string DAILY_BONUS = "DAILY_BONUS";
        public const string REWARDED_AD_NO_CHIPS = "REWARDED_AD_LOBBY_AFTER_LOST_CHIPS";
        public const string REWARDED_AD = "REWARDED_AD";
        public const string GiftReceived = "GIFT_RECEIVED";
        public const string GiftRemoved = "GIFT_DELETED";
        public const string SURVEY_PRIZE = "SURVEY_PRIZE";
        public const string WIN_LOSE_RESET = "WIN_LOSE_RESET";

        public User user;
        public string place;
        public long eventId;

        public bool IsLevelUp
        {
            // Equals is called on the constant, so a null place gives false instead of throwing.
            get { return LEVEL_UP.Equals(place); }
        }

        public bool IsGameEnd
        {
            get { return GAME_END.Equals(place); }
        }

        public bool IsTimeBonus
        {
            get { return TIME_BONUS.Equals(place); }
        }

        public bool IsDailyBonus
        {
            get { return DAILY_BONUS.Equals(place); }
        }

        /// <summary>
        /// Every rewarded ad place holds REWARDED_AD, REWARDED_AD_NO_CHIPS too.
        /// </summary>
        public bool IsRewardedAd
        {
            get { return place != null && place.Contains(REWARDED_AD); }
        }

        public bool IsGiftReceived
        {
            get { return GiftReceived.Equals(place); }
        }

        public bool IsGiftRemoved
        {
            get { return GiftRemoved.Equals(place); }
        }

        public bool IsSurveyPrize
        {
            get
            {
                return SURVEY_PRIZE.Equals(place);
            }
        }

        public bool IsWinStreak
        {
            get
            {
                // Reports the win-lose reset place as a win-streak event.
                return WIN_LOSE_RESET.Equals(place);
            }
        }
    }
}
