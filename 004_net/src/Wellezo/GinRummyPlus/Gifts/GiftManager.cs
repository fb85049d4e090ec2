/*
 * Holds the client's gift list and the set of gift groups that contain newly gained gifts.
 * SetGifts builds the list from a get-all reply with every quantity at zero. UpdateUserGifts later
 * overwrites quantities by matching ids, so SetGifts must run first; otherwise the update is
 * logged and dropped. A group is added when a gained gift is flagged as new and removed through
 * MarkGroupAsSeen, and the set is saved to PlayerPrefs as JSON after each change; PostConstruct
 * loads it back. Sending a gift only dispatches GiftSendRequestSignal.
 */
using System.Collections.Generic;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using Fabric.Crashlytics;
using UnityEngine;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftManager
    {
        private GiftModel[] gifts;

        private GiftGroupContainer giftGroupContainer;

        /// <summary>
        /// PlayerPrefs key under which the JSON of giftGroupContainer is stored.
        /// </summary>
        private const string GroupsWithNewGiftsKey = "GroupsWithNewGiftsKey";

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public GiftSendRequestSignal GiftSendRequestSignal { get; set; }

        [PostConstruct]
        public void PostConstruct()
        {
            LoadGroupsWithNewGifts();
        }

        public GiftModel[] GetGifts()
        {
            return gifts;
        }

        /// <summary>
        /// Linear search by id. When the list is unset or no id matches, it returns a default
        /// GiftModel with id 0, which IsValid reports as false.
        /// </summary>
        public GiftModel GetGift(int id)
        {
            if (gifts == null)
            {
                return new GiftModel();
            }

            for (int i = 0; i < gifts.Length; i++)
            {
                if (gifts[i].id == id)
                {
                    return gifts[i];
                }
            }

            return new GiftModel();
        }

        public void SetGifts(GiftAllModel[] giftsAll)
        {
            // Replaces any previous list, so quantities from earlier updates reset to zero.
            gifts = new GiftModel[giftsAll.Length];
            for (int i = 0; i < giftsAll.Length; i++)
            {
                gifts[i] = new GiftModel(giftsAll[i]);
            }
        }

        public void UpdateUserGifts(GiftGainedModel[] gainedGifts)
        {
            if (gifts == null)
            {
                Crashlytics.RecordCustomException("UpdateUserGifts", "Could not update user gifts. Gift array is null.", string.Empty);
                PeakLogger.E("Could not update user gifts. Gift array is null.");
                return;
            }
            
            // Each gained gift is matched by id, and the first match has its quantity overwritten,
            // not added to. For example, a stored 2 and a gained 5 become 5.
            int giftCount = gifts.Length;
            int newGiftCount = gainedGifts.Length;
            bool hasNewGifts = false;
            for (int i = 0; i < newGiftCount; i++)
            {
                bool foundAtLeastOnce = false;
                for (int j = 0; j < giftCount; j++)
                {
                    if (gainedGifts[i].id.Equals(gifts[j].id))
                    {
                        foundAtLeastOnce = true;
                        // Only gifts flagged as newly gained mark their group. The container
                        // ignores a group that is already present.
                        if (gainedGifts[i].isNewlyGained)
                        {
                            hasNewGifts = true;
                            giftGroupContainer.Add(gifts[j].group);
                        }

                        gifts[j].quantity = gainedGifts[i].quantity;
                        break;
                    }
                }

                if (!foundAtLeastOnce)
                {
                    // Couldn't find existing gift model.
                    PeakLogger.E("Couldn't find an existing gift model for gained gift: " + gainedGifts[i].id);
                }
            }

            // Saving only when a new-gift flag was seen avoids rewriting PlayerPrefs for plain
            // quantity changes.
            if (hasNewGifts)
            {
                SaveGroupsWithNewGifts();
            }
        }

        public void MarkGroupAsSeen(int group)
        {
            // Remove returns false when the list is null or the group is absent, and in that case
            // nothing is saved.
            var groupRemoved = giftGroupContainer.Remove(group);
            if (groupRemoved)
            {
                SaveGroupsWithNewGifts();
            }
        }

        public GiftGroupContainer GetGroupsWithNewGifts()
        {
            return giftGroupContainer;
        }

        private void SaveGroupsWithNewGifts()
        {
            var groupJson = JsonUtility.ToJson(giftGroupContainer);
            PlayerPrefs.SetString(GroupsWithNewGiftsKey, groupJson);
        }
        private void LoadGroupsWithNewGifts()
        {
            var containerString = PlayerPrefs.GetString(GroupsWithNewGiftsKey, string.Empty);

            // With no saved value, the container keeps its default, a null groups list, which both
            // Add and Remove handle.
            if (containerString != string.Empty)
            {
                giftGroupContainer = JsonUtility.FromJson<GiftGroupContainer>(containerString);
            }
        }

        public void SendGiftRequest(long uid, GiftModel gift)
        {
            GiftSendRequestSignal.Dispatch(uid, gift);
        }
    }
}
