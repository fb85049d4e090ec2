/*
 * Serializable snapshot of one player chest as the server reports it, with its timing, rewards and
 * unlock cost, plus two helper checks.
 */
using System;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    [Serializable]
    public class UserChest
    {
        public int chestOrder;
        public long remainingSeconds;
        public long totalTime;
        public string chestType;
        public bool isActive;
        public long maxChipsReward;
        public int maxXPReward;
        public int randomRewardsCount;
        public int gemsToUnlock;
        public bool isFirstTimeChest;

        public bool isTournament;
        public int level;

        public bool IsFreeChest()
        {
            // Comparing from the literal side makes a null chestType give false instead of
            // throwing; the match is case-sensitive.
            return "FREE".Equals(chestType);
        }

        public bool IsGainedFromTournament()
        {
            return isTournament;
        }
	}
}
