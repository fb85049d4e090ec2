/*
 * Holds the fixed values the chest feature shares: the slot count and level cap, chest type codes,
 * per-type level colors, per-type asset key names, and the reward type codes that responses are
 * matched against.
 */
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class ChestConstants
    {
        /// <summary>
        /// Number of chest slots; ChestAnalytics walks slot orders 0 to 2 with it, so it always
        /// reports exactly three entries.
        /// </summary>
        public const int MaxChestCount = 3;
        public const int MaxChestLevel = 99;

        /// <summary>
        /// Chest type codes, one per kind of chest.
        /// </summary>
        public const string FreeChest = "FREE";
        public const string BronzeChest = "BRONZE";
        public const string SilverChest = "SILVER";
        public const string GoldenChest = "GOLD";

        /// <summary>
        /// Level label colors as RGBA bytes, each fully opaque because its alpha byte is 0xff. They
        /// are static fields rather than const because Color32 is a struct, which a C# const cannot
        /// hold.
        /// </summary>
        public static Color32 BronzeChestLevelColor = new Color32(0xff, 0xdd, 0xcd, 0xff);
        public static Color32 SilverChestLevelColor = new Color32(0xd3, 0xef, 0xff, 0xff);
        public static Color32 GoldChestLevelColor = new Color32(0xff, 0xf4, 0xa8, 0xff);

        /// <summary>
        /// Asset key names, six per chest type in the same order: body, closed cover, open cover,
        /// name, icon and disabled icon.
        /// </summary>
        public const string s_FreeChestBody = "freeChestBody";
        public const string s_FreeChestCoverClose = "freeChestCoverClose";
        public const string s_FreeChestCoverOpen = "freeChestCoverOpen";
        public const string s_FreeChestName = "freeChestName";
        public const string s_FreeChestIcon = "freeChestIcon";
        public const string s_FreeChestIconDisabled = "freeChestIconDisabled";

        public const string s_BronzeChestBody = "bronzeChestBody";
        public const string s_BronzeChestCoverClose = "bronzeChestCoverClose";
        public const string s_BronzeChestCoverOpen = "bronzeChestCoverOpen";
        public const string s_BronzeChestName = "bronzeChestName";
        public const string s_BronzeChestIcon = "bronzeChestIcon";
        public const string s_BronzeChestIconDisabled = "bronzeChestIconDisabled";

        public const string s_SilverChestBody = "silverChestBody";
        public const string s_SilverChestCoverClose = "silverChestCoverClose";
        public const string s_SilverChestCoverOpen = "silverChestCoverOpen";
        public const string s_SilverChestName = "silverChestName";
        public const string s_SilverChestIcon = "silverChestIcon";
        public const string s_SilverChestIconDisabled = "silverChestIconDisabled";

        public const string s_GoldenChestBody = "goldenChestBody";
        public const string s_GoldenChestCoverClose = "goldenChestCoverClose";
        public const string s_GoldenChestCoverOpen = "goldenChestCoverOpen";
        public const string s_GoldenChestName = "goldenChestName";
        public const string s_GoldenChestIcon = "goldenChestIcon";
        public const string s_GoldenChestIconDisabled = "goldenChestIconDisabled";

        /// <summary>
        /// Reward type codes; ChestRewardsForEvent passes these to GetRewardAmount and compares
        /// FLAG against a reward's type.
        /// </summary>
        public const string RewardChip = "CHIP";
        public const string RewardExperience = "EXPERIENCE";
        public const string RewardPrivateTable = "PRIVATE_TABLE";
        public const string RewardAutoSort = "AUTO_SORT";
        public const string RewardChat = "CHAT";
        public const string RewardGem = "GEMS";
        public const string RewardGift = "GIFTS";
        public const string RewardFlag = "FLAG";
        public const string RewardChestLevelUp = "CHEST_LEVEL_UP";
    }
}
