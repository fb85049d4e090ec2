/*
 * Shows one reward in a chest-opening result: SetData picks icons and texts by the reward type
 * string and shows the player's total before the reward, and UpdateTotal then replaces the total
 * with the value after it. Stock rewards (CHIP, EXPERIENCE, GEMS) get a currentAmount that already
 * includes the reward, so SetData subtracts it; day-based rewards (PRIVATE_TABLE, AUTO_SORT, CHAT)
 * get one without it, so UpdateTotal adds it. Gift and flag rewards read public fields that the
 * caller must set before SetData.
 */
namespace net.fendenor.ginrummy
{
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using gaminglib.util;

    public class ChestRewardCell : MonoBehaviour
    {
        [SerializeField] private Image rewardIcon;
        [SerializeField] private TextMeshProUGUI rewardText;
        [SerializeField] private TextMeshProUGUI totalText;
        [SerializeField] private TextMeshProUGUI increaseText;
        [SerializeField] private Image totalIcon;
        [SerializeField] private Sprite rewardIconChips;
        [SerializeField] private Sprite rewardIconExperience;
        [SerializeField] private Sprite rewardIconPrivateTable;
        [SerializeField] private Sprite rewardIconAutoSort;
        [SerializeField] private Sprite rewardIconChat;
        [SerializeField] private Sprite rewardIconGems;
        [SerializeField] private Sprite rewardIconChestLevelUp;
        [SerializeField] private Sprite rewardIconChipsSmall;
        [SerializeField] private Sprite rewardIconGemsSmall;
        [SerializeField] private Sprite rewardIconExperienceSmall;
        [SerializeField] private TextMeshProUGUI chestLevelText;

        /// <summary>
        /// Stored by SetData so UpdateTotal can rebuild the total text later without arguments.
        /// </summary>
        private string type;
        private long rewardAmount;
        private long currentAmount;

        /// <summary>
        /// Read only for GIFTS (giftId, giftName, isReadyMessage) and FLAG (flag), inside SetData
        /// and UpdateTotal; they must be assigned before SetData.
        /// </summary>
        [HideInInspector] public int giftId;
        [HideInInspector] public string giftName;
        [HideInInspector] public bool isReadyMessage;
        
        [Header("Sprite DBs")]
        [SerializeField] private SpriteDatabase giftDatabase;
        [SerializeField] private SpriteDatabase flagDatabase;
        [HideInInspector] public string flag;

        public void SetData (string type, long rewardAmount, long currentAmount)
        {
            this.type = type;
            this.rewardAmount = rewardAmount;
            this.currentAmount = currentAmount;

            // An unknown type matches no case and leaves every text and sprite unchanged.
            switch (type)
            {
                case "CHIP":
                    rewardIcon.sprite = rewardIconChips;
                    totalIcon.sprite = rewardIconChipsSmall;
                    rewardText.text = rewardAmount.GetFormattedChipString();
                    increaseText.text = "+" + rewardAmount.GetFormattedChipString();
                    // For example a 500 chip reward with currentAmount 2000 shows a total of 1500,
                    // which UpdateTotal later turns into 2000.
                    totalText.text = (currentAmount - rewardAmount).GetFormattedChipString();
                    break;
                case "EXPERIENCE":
                    rewardIcon.sprite = rewardIconExperience;
                    totalIcon.sprite = rewardIconExperienceSmall;
                    rewardText.text = rewardAmount + " XP";
                    increaseText.text = "+" + rewardAmount + " XP";
                    totalText.text = (currentAmount - rewardAmount) + " XP";
                    break;
                case "PRIVATE_TABLE":
                    rewardIcon.sprite = rewardIconPrivateTable;
                    rewardText.text = rewardAmount + " DAYS";
                    increaseText.text = "+" + rewardAmount + " DAYS";
                    // Here the total is shown as passed; with 3 days held and 7 rewarded it reads
                    // "3 DAYS", and UpdateTotal turns it into "10 DAYS".
                    totalText.text = currentAmount + " DAYS";
                    totalIcon.enabled = false;
                    break;
                case "AUTO_SORT":
                    rewardIcon.sprite = rewardIconAutoSort;
                    rewardText.text = rewardAmount + " DAYS";
                    increaseText.text = "+" + rewardAmount + " DAYS";
                    totalText.text = currentAmount + " DAYS";
                    totalIcon.enabled = false;
                    break;
                case "CHAT":
                    rewardIcon.sprite = rewardIconChat;
                    rewardText.text = rewardAmount + " DAYS";
                    increaseText.text = "+" + rewardAmount + " DAYS";
                    totalText.text = currentAmount + " DAYS";
                    totalIcon.enabled = false;
                    break;
                case "GEMS":
                    rewardIcon.sprite = rewardIconGems;
                    rewardText.text = rewardAmount + "";
                    increaseText.text = "+" + rewardAmount;
                    totalText.text = (currentAmount - rewardAmount) + "";
                    totalIcon.sprite = rewardIconGemsSmall;
                    break;
                case "CHEST_LEVEL_UP":
                    rewardIcon.sprite = rewardIconChestLevelUp;
                    // The badge shows the next level capped at 99: level 5 shows 6, level 99 stays
                    // 99.
                    var upgradedLevel = System.Math.Min (currentAmount + 1, 99);
                    chestLevelText.text = upgradedLevel.ToString();
                    rewardText.text = "UPGRADE";
                    increaseText.text = "UPGRADED!";
                    totalText.text = "LEVEL " + currentAmount;
                    totalIcon.sprite = rewardIconChestLevelUp;
                    break;
                case "GIFTS":
                    rewardIcon.sprite = giftDatabase.GetSprite(giftId);
                    rewardText.text = rewardAmount.ToString();
                    increaseText.text = "+" + rewardAmount;
                    // When the amount before the reward is zero, the gift or message is new, so a
                    // label replaces the count; negative differences are shown as 0.
                    if (currentAmount - rewardAmount != 0)
                    {
                        totalText.text = Mathf.Max(0, (currentAmount - rewardAmount)) + " " + giftName;
                    }
                    else
                    {
                        totalText.text = isReadyMessage ? "NEW MESSAGE!" : "NEW GIFT!";
                    }
                    totalIcon.enabled = false;
                    break;
                case "FLAG":
                    rewardIcon.sprite = flagDatabase.GetSprite(flag);
                    rewardText.text = "PROFILE FLAG";
                    increaseText.text = "EARNED!";
                    totalText.text = "PROFILE FLAG";
                    totalIcon.enabled = false;
                    break;
            }
        }

        /// <summary>
        /// Call only after SetData, since it relies on the type and amounts stored there.
        /// </summary>
        public void UpdateTotal()
        {
            switch (type)
            {
                case "CHIP":
                    totalText.text = currentAmount.GetFormattedChipString();
                    break;
                case "EXPERIENCE":
                    totalText.text = currentAmount + " XP";
                    break;
                case "PRIVATE_TABLE":
                    totalText.text = (currentAmount + rewardAmount) + " DAYS";
                    break;
                case "AUTO_SORT":
                    totalText.text = (currentAmount + rewardAmount) + " DAYS";
                    break;
                case "CHAT":
                    totalText.text = (currentAmount + rewardAmount) + " DAYS";
                    break;
                case "GEMS":
                    totalText.text = currentAmount + "";
                    break;
                case "CHEST_LEVEL_UP":
                    // Adds the reward amount to the level, capped at 99: level 98 with 1 level
                    // reads "LEVEL 99", and level 99 with 1 still reads "LEVEL 99".
                    var upgradedLevel = System.Math.Min(currentAmount + rewardAmount, 99);
                    totalText.text = "LEVEL " + upgradedLevel;
                    break;
                case "GIFTS":
                    // currentAmount is taken as already including the gifts, matching the
                    // subtraction in SetData.
                    totalText.text = currentAmount + " " + giftName;
                    break;
                case "FLAG":
                    totalText.text = "PROFILE FLAG";
                    break;
            }
        }
    }
}
