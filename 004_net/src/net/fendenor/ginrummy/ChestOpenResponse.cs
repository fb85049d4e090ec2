/*
 * Holds the server's answer to a chest open and turns it into client state. The response carries
 * chips, XP, random rewards and timing, and its helpers search the random rewards by type string.
 * On success the command flags which feature unlocks (private table, auto sort, chat) the chest
 * model should animate, records each unlock for feature analytics, then dispatches the open signal
 * and sends the chest-opened analytics event. On failure only the error code is dispatched on the
 * error signal.
 */
using System;
using System.Collections.Generic;
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.ginrummy.signals;
using strange.extensions.command.impl;
using System.Linq;

namespace net.fendenor.ginrummy
{
    public class ChestOpenResponse : GinRummyResponse
    {
        public long chipsReward;
        public int xpReward;
        public List<ChestRandomReward> randomRewards;
        public string chestType;
        public int level;
        public int gemsCost;
        public long remainingTime;
        public long totalTime;

        /// <summary>
        /// True when any random reward is a feature unlock (private table, chat or auto sort),
        /// found by a linear scan; a null or empty reward list gives false.
        /// </summary>
        public bool HaveAnySpecialFeature()
        {
            if (randomRewards == null || randomRewards.Count == 0)
                return false;

            var i = 0;
            while(i < randomRewards.Count)
            {
                if ("PRIVATE_TABLE".Equals(randomRewards[i].type)
                    || "CHAT".Equals(randomRewards[i].type)
                    || "AUTO_SORT".Equals(randomRewards[i].type))
                    return true;
                i++;
            }

            return false;
        }

        /// <summary>
        /// True when some random reward's type equals the given string exactly, case-sensitive; a
        /// null or empty list, or an empty feature, gives false.
        /// </summary>
        public bool HaveSpecialFeature(string feature)
        {
            if (randomRewards == null || randomRewards.Count == 0)
                return false;

            if (string.IsNullOrEmpty(feature))
                return false;

            foreach (var reward in randomRewards)
            {
                if (feature.Equals(reward.type))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the amount of the first random reward whose type matches, or 0 when none does;
        /// two rewards of the same type with amounts 5 then 3 give 5.
        /// </summary>
        public int GetRewardAmount(string rewardType)
        {
            foreach (var reward in randomRewards)
            {
                if (rewardType.Equals(reward.type))
                    return reward.amount;
            }

            return 0;
        }

        /// <summary>
        /// Non-free chests below level 99 count as leveling up: GOLD at level 98 gives true, while
        /// GOLD at 99 or any FREE chest gives false.
        /// </summary>
        public bool HasLevelUp()
        {
            return !chestType.Equals("FREE") && level < 99;
        }
    }

    /// <summary>
    /// One random reward entry; IsGift and IsFlag compare the type string with GIFTS and FLAG.
    /// </summary>
    [Serializable]
    public class ChestRandomReward
    {
        public string type;
        public int amount;
        public string flag;
        public int giftType;
        public bool isReadyMessage;

        public bool IsGift => "GIFTS".Equals(type);
        public bool IsFlag => "FLAG".Equals(type);
    }

    public class ChestOpenResponseCommand : Command
    {
        [Inject]
        public ChestOpenResponse ChestOpenResponse { get; set; }

        [Inject]
        public ChestOpenSignal ChestOpenSignal { get; set; }

        [Inject]
        public ChestErrorSignal ChestErrorSignal { get; set; }

        [Inject]
        public ChestModel ChestModel { get; set; }

        [Inject]
        public ChestAnalytics ChestAnalytics { get; set; }

        [Inject]
        public FeaturesAnalytics FeaturesAnalytics { get; set; }

        public override void Execute()
        {
            // Feature flags are set on the chest model before the open signal dispatches, so its
            // listeners already see them; analytics is sent last.
            if (ChestOpenResponse.isSuccess())
            {
                CheckPrivateTableReward();
                CheckAutoSortReward();
                CheckChatReward();
                ChestOpenSignal.Dispatch(ChestOpenResponse);
                ChestAnalytics.SendChestOpenedEvent(ChestOpenResponse);
            }
            else
            {
                ChestErrorSignal.Dispatch(ChestOpenResponse.error_code);
            }
        }

        /// <summary>
        /// Private table unlock: flags its animation and records the unlock with the source
        /// chestType plus _safe, e.g. GOLD_safe.
        /// </summary>
        private void CheckPrivateTableReward()
        {
            if (ChestOpenResponse.HaveSpecialFeature("PRIVATE_TABLE"))
            {
                ChestModel.ShouldAnimatePrivateTableReward = true;
                FeaturesAnalytics.SetFeatureUnlockData(FeatureType.private_table, $"{ChestOpenResponse.chestType}_safe");
            }
        }

        /// <summary>
        /// Same pattern for the auto sort unlock.
        /// </summary>
        private void CheckAutoSortReward()
        {
            if (ChestOpenResponse.HaveSpecialFeature("AUTO_SORT"))
            {
                ChestModel.ShouldAnimateAutoSortReward = true;
                FeaturesAnalytics.SetFeatureUnlockData(FeatureType.auto_sort, $"{ChestOpenResponse.chestType}_safe");
            }
        }

        /// <summary>
        /// Same pattern for the chat unlock.
        /// </summary>
        private void CheckChatReward()
        {
            if (ChestOpenResponse.HaveSpecialFeature("CHAT"))
            {
                ChestModel.ShouldAnimateChatReward = true;
                FeaturesAnalytics.SetFeatureUnlockData(FeatureType.chat, $"{ChestOpenResponse.chestType}_safe");
            }
        }
    }
}
