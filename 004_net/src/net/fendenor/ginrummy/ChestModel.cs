/*
 * Holds the client's chest state: the per-tier chestInfos, the player's chest slots as last
 * loaded, and a list of chests earned but not yet claimed. Remaining times are not updated per
 * tick; Load records the real-time clock, and each query subtracts the time passed since then, so
 * a chest turns from countdown to ready without new data. The tutorial flag lives in PlayerPrefs
 * rather than in the model, so it survives Reset.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class ChestModel
    {
        public ChestInfo[] chestInfos;
        public bool ShouldAnimatePrivateTableReward = false;
        public bool ShouldAnimateChatReward = false;
        public bool ShouldAnimateAutoSortReward = false;

        private List<UnclaimedChest> unclaimedChests = new List<UnclaimedChest>();

        public UserChest[] UserChests
        {
            get;
            private set;
        }

        public float LatestRemainingTimeUpdate
        {
            get;
            private set;
        }


        /// <summary>
        /// Only the presence of the key counts, not its value; SetTutorialAsPlayed is what writes
        /// it.
        /// </summary>
        public bool ShouldShowTutorial
        {
            get {
                bool hasTutorialBeenYet = PlayerPrefs.HasKey("ChestTutorialKey");
                if (hasTutorialBeenYet) return false;
                return HasPromotionChests();
            }
        }

        public void Load(UserChest[] userChests)
        {
            UserChests = userChests;
            // Every GetCurrentRemainingTime call measures from this timestamp, so reloading resets
            // the clock for all chests at once.
            LatestRemainingTimeUpdate = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Returns the chestOrder, not the array position, of the first counting-down chest whose
        /// type is not "FREE", or -1 when there is none. It expects Load to have run.
        /// </summary>
        public int GetActiveChestIndex()
        {
            foreach (var userChest in UserChests) {
                if (GetChestState(userChest) == ChestState.Countdown) {
                    if (userChest.chestType != "FREE")
                        return userChest.chestOrder;
                }
            }

            return -1;
        }

        /// <summary>
        /// Example: a chest loaded with 120 s left and queried 30 s later gives 90, and the result
        /// keeps falling below zero.
        /// </summary>
        public float GetCurrentRemainingTime(UserChest chest)
        {
            float passedTime = Time.realtimeSinceStartup - LatestRemainingTimeUpdate;
            return chest.remainingSeconds - passedTime;
        }

        public ChestState GetChestState(UserChest chest)
        {
            // With a threshold of 1, an active chest with 1 s or less left already counts as
            // Ready, and an inactive chest is NotStarted whatever its time.
            const float threshold = 1;
            if (chest.isActive) {
                if (GetCurrentRemainingTime(chest) <= threshold) {
                    return ChestState.Ready;
                } else {
                    return ChestState.Countdown;
                }
            }
            return ChestState.NotStarted;
        }

        public UserChest GetChestByOrder(int order)
        {
            if (UserChests == null) {
                return null;
            }

            foreach (var chest in UserChests) {
                if (chest.chestOrder == order) {
                    return chest;
                }
            }
            return null;
        }

        public int ChestCountReadyToStart()
        {
            if (UserChests == null) return 0;
            return UserChests.Count(chest => GetChestState(chest) == ChestState.NotStarted);
        }

        public bool IsAnyChestReadyToStart()
        {
            if (UserChests == null) {
                return false;
            }
            return UserChests.Any(chest => GetChestState(chest) == ChestState.NotStarted);
        }

        public bool IsAnyChestReadyToOpen()
        {
            if (UserChests == null) {
                return false;
            }
            return UserChests.Any(chest => GetChestState(chest) == ChestState.Ready);
        }

        public bool IsAnyChestUnclaimed()
        {
            if (unclaimedChests == null) return false;
            return unclaimedChests.Count > 0;
        }

        public List<UnclaimedChest> GetUnclaimedChestsSorted()
        {
            if (unclaimedChests == null) return null;
            // Sorts the stored list in place, false before true, and returns that same list, so
            // changes made by the caller reach the model.
            unclaimedChests.Sort((x,y) => x.canBeClaimed.CompareTo(y.canBeClaimed));
            return unclaimedChests;
        }

        public bool CanChestBeClaimed(int gameId)
        {
            // Game id 0 never matches; for any other id, the first entry with that id decides.
            if (gameId == 0) return false;

            foreach (var unclaimedChest in unclaimedChests) {
                if (unclaimedChest.gameId == gameId) {
                    return unclaimedChest.canBeClaimed;
                }
            }

            return false;
        }

        public void AddUnclaimedChest(UnclaimedChest unclaimedChest)
        {
            unclaimedChests.Add(unclaimedChest);
        }

        public void RemoveUnclaimedChest(UnclaimedChest unclaimedChest)
        {
            unclaimedChests.Remove(unclaimedChest);
        }

        public void ClearUnclaimedChests()
        {
            unclaimedChests.Clear();
        }

        public bool IsClaimed(UserChest chest)
        {
            // Free chests always count as claimed. Any other chest counts as unclaimed while the
            // list holds an entry with the same chestOrder.
            if (chest.IsFreeChest()) return true;

            foreach (var unclaimedChest in unclaimedChests) {
                if(unclaimedChest.chest.chestOrder.Equals(chest.chestOrder))
                    return false;
            }

            return true;
        }

        public void SetTutorialAsPlayed()
        {
            PlayerPrefs.SetInt("ChestTutorialKey", 1);
        }

        public bool DidNotOpenFirstPromotionChest()
        {
            // Looks only at the first slot.
            if(UserChests == null || UserChests.Length == 0) return false;

            var chest = UserChests[0];
            return chest != null && chest.IsFreeChest() && chest.isFirstTimeChest;
        }

        public bool HasPromotionChests()
        {
            // True only for exactly three loaded chests that are all non-null first-time chests.
            if (UserChests == null || UserChests.Length != 3) return false;

            foreach (var chest in UserChests) {
                if (chest == null || !chest.isFirstTimeChest) return false;
            }

            return true;
        }

        public int GetChestCount()
        {
            // Counts slots that hold a chest with a type, and IsInventoryFull treats three such
            // slots as full. It expects Load to have run.
            return UserChests.Count(chest => chest != null && !string.IsNullOrEmpty(chest.chestType));
        }

        public bool IsInventoryFull()
        {
            return GetChestCount() == 3;
        }

        public void Reset()
        {
            // Leaves chestInfos, the animation flags and the load timestamp as they were.
            ClearUnclaimedChests();
            UserChests = null;
        }
    }
}
