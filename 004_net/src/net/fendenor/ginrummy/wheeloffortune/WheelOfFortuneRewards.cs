/*
 * Fills the wheel-of-fortune faces. Outer slots get chip amounts written as a row of TextMeshPro
 * sprite tags, one per character. Inner slots get booster icons built as child Image objects,
 * optionally in grayscale, and then the slices and frames are recoloured gray too. Named booster
 * codes map to fixed icons; other codes are parsed as an X-prefixed multiplier and drawn as an x
 * sprite followed by digit sprites. Start schedules removal of the inner slots' layout groups, and
 * the static helpers classify reward codes without touching any instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using net.fendenor.gaminglib.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortuneRewards : MonoBehaviour
    {
        private const string multiplier = "X";
        private const string spriteAssetFormat = "<sprite name=\"{0}\">";
        /// <summary>
        /// A separator character is wrapped in a size-16 tag around its sprite.
        /// </summary>
        private const string separatorSpriteAssetFormat = "<size=16><sprite name=\"{0}\"></size>";
        private const string separator = ",";
        /// <summary>
        /// Reward codes for the three named boosters; SetBoosterReward matches them exactly, while
        /// the static Is... checks ignore case.
        /// </summary>
        private static string privateTable = "PT";
        private static string freeSpin = "FS";
        private static string experience = "XP";

        [SerializeField] private TextMeshProUGUI[] outerWheelRewards = null;
        [SerializeField] private GameObject[] innerWheelRewards = null;
        [SerializeField] private Image[] innerWheelSlices = null;
        [SerializeField] private Color[] innerWheelGrayColors = null;

        [SerializeField] private Sprite[] digits = null;
        [SerializeField] private Sprite xSprite = null;
        [SerializeField] private Sprite privateTableSprite = null;
        [SerializeField] private Sprite freeSpinSprite = null;
        [SerializeField] private Sprite experienceSprite = null;

        [SerializeField] private Color innerWheelGrayFrameColor;
        [SerializeField] private Image[] innerWheelFrames = null;
        [SerializeField] private Material grayScaleMaterial = null;

        private void Start()
        {
            StartCoroutine(RemoveLayoutComponents());
        }

        public void SetOuterWheelRewards(long[] rewards)
        {
            int rewardCount = rewards.Length;
            int textCount = outerWheelRewards.Length;

            // Stops at the shorter array; extra rewards or text slots are left as they were.
            for (int i = 0; i < rewardCount && i < textCount; i++)
            {
                SetChipReward(rewards[i], outerWheelRewards[i], true);
            }
        }

        public void SetInnerWheelRewards(string[] rewards, bool useGrayImages)
        {
            int rewardCount = rewards.Count();
            int imageCount = innerWheelRewards.Length;

            for (int i = 0; i < rewardCount && i < imageCount; i++)
            {
                SetBoosterReward(rewards[i], innerWheelRewards[i], useGrayImages);
            }

            if (useGrayImages)
            {
                SetInnerWheelSlicesGray();
            }
        }

        public void SetChipReward(long reward, TextMeshProUGUI text, bool shouldShorten)
        {
            string formatted;

            if (shouldShorten)
            {
                // Amounts under 1000 stay plain digits; larger ones go through TextUtil, with its
                // three flags true here and false in the other branch.
                formatted = reward < 1000
                    ? reward.ToString()
                    : TextUtil.GetFormattedChipString(reward, separator, true, true, true);
            }
            else
            {
                formatted = reward < 1000
                    ? reward.ToString()
                    : TextUtil.GetFormattedChipString(reward, separator, false, false, false);
            }

            // Every remaining character becomes a sprite name, so the sprite asset needs one per
            // digit and one for the comma; 750 becomes three sprite tags named 7, 5 and 0.
            formatted = formatted.Replace(".", separator);
            formatted = formatted.Replace(" ", string.Empty);

            char[] chars = formatted.ToCharArray();
            var sb = new System.Text.StringBuilder();
            int length = chars.Length;

            for (int i = 0; i < length; i++)
            {
                char letter = chars[i];
                string format = string.Equals(letter.ToString(), separator) ? separatorSpriteAssetFormat : spriteAssetFormat;
                sb.Append(string.Format(format, letter));
            }

            text.text = sb.ToString();
        }

        public void SetBoosterReward(string reward, GameObject parentObject, bool useGrayImages = false)
        {
            if (string.Equals(reward, privateTable))
            {
                AddImageToObject(privateTableSprite, parentObject, useGrayImages);
            }
            else if (string.Equals(reward, freeSpin))
            {
                AddImageToObject(freeSpinSprite, parentObject, useGrayImages);
            }
            else if (string.Equals(reward, experience))
            {
                AddImageToObject(experienceSprite, parentObject, useGrayImages);
            }
            else
            {
                // Anything else is read as a multiplier: "X5" loses its X, parses to 5 and shows
                // the x sprite then digit 5; unparsable codes add nothing.
                int timesNumber = 0;

                if (int.TryParse(reward.Replace(multiplier, string.Empty), out timesNumber))
                {
                    SetRewardToInnerWheel(timesNumber, parentObject, useGrayImages);
                }
            }
        }

        private void SetRewardToInnerWheel(int reward, GameObject parentObject, bool useGrayImages)
        {
            AddImageToObject(xSprite, parentObject, useGrayImages);

            // The local array shadows the field, hence this.digits; the field must be indexed by
            // digit value, since 12 becomes [1, 2].
            int[] digits = GetDigitsArray(reward);

            for (int i = 0; i < digits.Length; i++)
            {
                AddImageToObject(this.digits[digits[i]], parentObject, useGrayImages);
            }
        }

        private void AddImageToObject(Sprite sprite, GameObject parentObject, bool isGray)
        {
            var childObject = new GameObject();

            var image = childObject.AddComponent<Image>();
            image.sprite = sprite;
            image.SetNativeSize();
            image.preserveAspect = true;
            // These icons don't intercept pointer events.
            image.raycastTarget = false;

            if(isGray)
            {
                image.material = grayScaleMaterial;
            }

            // worldPositionStays is false, so the image takes the parent's local space instead of
            // keeping its root-space placement.
            childObject.transform.SetParent(parentObject.transform, false);
        }

        private int[] GetDigitsArray(int number)
        {
            var digits = new List<int>();

            // Zero or a negative number gives an empty array, so "X0" shows only the x sprite.
            while (number > 0)
            {
                digits.Add(number % 10);
                number /= 10;
            }

            digits.Reverse();
            return digits.ToArray();
        }

        private IEnumerator RemoveLayoutComponents()
        {
            // After five seconds the layout groups are destroyed, so the children keep their
            // current positions from then on.
            yield return new WaitForSeconds(5f);

            int rewardCount = innerWheelRewards.Length;

            for (int i = 0; i < rewardCount; i++)
            {
                LayoutGroup layoutGroup = innerWheelRewards[i].GetComponent<LayoutGroup>();

                if (layoutGroup != null)
                {
                    Destroy(layoutGroup);
                }
            }
        }

        private void SetInnerWheelSlicesGray()
        {
            // Slice colors are paired by index up to the shorter array; every frame gets the same
            // gray color.
            for(int i = 0; i < innerWheelSlices.Length && i < innerWheelGrayColors.Length; i++)
            {
                innerWheelSlices[i].color = innerWheelGrayColors[i];
            }

            for(int i = 0; i < innerWheelFrames.Length; i++)
            {
                innerWheelFrames[i].color = innerWheelGrayFrameColor;
            }
        }

        /// <summary>
        /// True for any string that isn't one of the three booster codes, including null or
        /// malformed ones.
        /// </summary>
        public static bool IsBoosterMultiplier(string reward)
        {
            if (string.Equals(reward, privateTable, System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(reward, freeSpin, System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(reward, experience, System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static bool IsBoosterPrivateTable(string reward)
        {
            if (string.Equals(reward, privateTable, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsBoosterFreeSpin(string reward)
        {
            if (string.Equals(reward, freeSpin, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
