/*
 * Serializable value types for gifts. GiftModel holds one gift's id, description, group and owned
 * quantity. GiftGroupContainer holds a list of distinct group numbers that JsonUtility can save.
 * Both are structs, so a GiftModel returned by GiftManager.GetGift is a copy, and changing it
 * leaves the stored entry untouched.
 */
using System.Collections.Generic;

namespace Wellezo.GinRummyPlus.Gifts
{
    [System.Serializable]
    public struct GiftModel
    {
        public int id;
        public string description;
        public int group;
        public int quantity;

        public GiftModel(GiftAllModel gaModel)
        {
            id = gaModel.id;
            description = gaModel.description;
            group = gaModel.group;
            // A gift built from a get-all entry starts unowned; quantities arrive later through
            // GiftManager.UpdateUserGifts.
            quantity = 0;
        }

        public override string ToString()
        {
            return id + " - " + description;
        }

        public bool IsValid()
        {
            // Id 0 marks the default value that GiftManager.GetGift returns when no gift matches.
            return id != 0;
        }
    }

    [System.Serializable]
    public struct GiftGroupContainer
    {
        public List<int> groups;

        public void Add(int group)
        {
            // A default or JSON-loaded container may have a null list, so the list is created on
            // the first add.
            if (groups == null)
            {
                groups = new List<int>();
            }

            if (groups.Contains(group))
            {
                return;
            }
            
            groups.Add(group);
        }

        public bool Remove(int group)
        {
            return groups != null && groups.Remove(group);
        }
    }
}
