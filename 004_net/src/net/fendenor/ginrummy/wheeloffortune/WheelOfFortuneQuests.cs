/*
 * Fills and animates a set of quest rows split into a left array and a right array. SetQuests
 * places each quest by its one-based questOrder, first into leftQuests and then into rightQuests.
 * It calls SetQuest to write the text, progress, icon, completion mask and info for each row,
 * based on the mission id and on the expired, locked and panel flags. The icons come from a
 * WheelOfFortuneIcons component fetched at the start of SetQuests. LeftShiningAnimation and
 * RightShiningAnimation run ShiningAnimation at the same time on the unfinished rows of one side.
 * Each side's flag drops a call that arrives while that side is still running.
 */
using System.Collections;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortuneQuests : MonoBehaviour
    {
        /// <summary>
        /// This public prefix is matched inside missionText, and it is either removed or followed
        /// by a line break.
        /// </summary>
        public const string knockWith = "Knock with";
        private const string spades = "Spades";
        private const string hearts = "Hearts";
        private const string clubs = "Clubs";
        private const string diamonds = "Diamonds";
        /// <summary>
        /// These are TextMeshPro inline sprite tags, which replace the suit names in the text.
        /// </summary>
        public const string spadesIcon = "<sprite=1>";
        public const string heartsIcon = "<sprite=0>";
        public const string clubsIcon = "<sprite=2>";
        public const string diamondsIcon = "<sprite=3>";
        private const string checkIcon = "<sprite=4>";
        /// <summary>
        /// Progress is shown as the current value over the target value.
        /// </summary>
        private const string progressFormat = "{0}/{1}";

        [SerializeField] private WheelOfFortuneQuest[] leftQuests;
        [SerializeField] private WheelOfFortuneQuest[] rightQuests;
        [SerializeField] private GameObject leftShiningMask;
        [SerializeField] private GameObject rightShiningMask;

        /// <summary>
        /// Set in SetQuests. SetQuest reads it, so it must be set before any row is filled.
        /// </summary>
        private WheelOfFortuneIcons wofIcons;

        /// <summary>
        /// Each flag is true while that side's coroutine runs, so an overlapping call on the same
        /// side ends at once.
        /// </summary>
        private bool isLeftShiningAnimationActive;
        private bool isRightShiningAnimationActive;

        /// <summary>
        /// Entries 0 to 2 of questsCompleted map to leftQuests[0] to [2], so at least three entries
        /// are needed. Completed rows do not shine.
        /// </summary>
        public IEnumerator LeftShiningAnimation(bool[] questsCompleted)
        {
            if (isLeftShiningAnimationActive)
            {
                yield break;
            }

            isLeftShiningAnimationActive = true;
            // The mask's width is passed as xDistance, so each shine travels its own width plus
            // the mask width to the left.
            var lShiningMaskSize = leftShiningMask.GetComponent<RectTransform>().rect.size;
            leftShiningMask.SetActive(true);
            var duration = 0.8F;
            if (!questsCompleted[0])
            {
                StartCoroutine(leftQuests[0].ShiningAnimation(lShiningMaskSize.x, true, duration));
            }

            if (!questsCompleted[1])
            {
                StartCoroutine(leftQuests[1].ShiningAnimation(lShiningMaskSize.x, true, duration));
            }

            if (!questsCompleted[2])
            {
                StartCoroutine(leftQuests[2].ShiningAnimation(lShiningMaskSize.x, true, duration));
            }

            // The wait matches each row's duration, so the mask hides when the row moves end, and
            // each row then restores its own shine position.
            yield return new WaitForSeconds(duration);
            leftShiningMask.SetActive(false);
            isLeftShiningAnimationActive = false;
        }

        public IEnumerator RightShiningAnimation(bool[] questsCompleted)
        {
            if (isRightShiningAnimationActive)
            {
                yield break;
            }

            isRightShiningAnimationActive = true;
            var rShiningMaskSize = rightShiningMask.GetComponent<RectTransform>().rect.size;
            rightShiningMask.SetActive(true);
            var duration = 0.8F;
            if (!questsCompleted[0])
            {
                // On the right side, toLeft is false, so the shine moves toward +X.
                StartCoroutine(rightQuests[0].ShiningAnimation(rShiningMaskSize.x, false, duration));    
            }

            if (!questsCompleted[1])
            {
                StartCoroutine(rightQuests[1].ShiningAnimation(rShiningMaskSize.x, false, duration));    
            }
            
            if (!questsCompleted[2])
            {
                StartCoroutine(rightQuests[2].ShiningAnimation(rShiningMaskSize.x, false, duration));
            }
            
            yield return new WaitForSeconds(duration);
            rightShiningMask.SetActive(false);
            isRightShiningAnimationActive = false;
        }

        /// <summary>
        /// questOrder starts at 1. With three left rows, order 2 goes to leftQuests[1] and order 5
        /// goes to rightQuests[1]. An order beyond both arrays is out of range. A null questInfo
        /// gives each row null info.
        /// </summary>
        public void SetQuests(Quest[] quests, QuestInfoResponse questInfo, bool isExpired, bool isLocked, bool isPanel)
        {
            // The icons component is looked up on this same GameObject at each call, before any
            // row is filled.
            wofIcons = gameObject.GetComponent<WheelOfFortuneIcons>();
            var questsLength = quests.Length;
            for (var i = 0; i < questsLength; i++)
            {
                var quest = quests[i];
                var questIndex = quest.questOrder - 1;
                var qInfo = questInfo == null ? null : questInfo.GetQuestInfoWithId(quest.missionId);
                if (questIndex < leftQuests.Length)
                {
                    SetQuest(quest, qInfo, leftQuests[questIndex], isExpired, isLocked, isPanel);
                }
                else
                {
                    questIndex -= leftQuests.Length;
                    SetQuest(quest, qInfo, rightQuests[questIndex], isExpired, isLocked, isPanel);
                }
            }
        }

        private void SetQuest(Quest quest, string questInfo, WheelOfFortuneQuest wofQuest, bool isExpired, bool isLocked,
            bool isPanel)
        {
            // Mission id 102 reads four suit flags from missionData. A suit whose flag is true
            // gets the check icon after its suit icon.
            if (quest.missionId == 102)
            {
                var cardMissionData = JsonUtility.FromJson<CardMissionData>(quest.missionData);
                if (isPanel)
                {
                    wofQuest.description.text = knockWith;
                    wofQuest.description.lineSpacing = 0;
                    // On a panel, the description is just the prefix, and progress gets the rest.
                    // For example, "Knock with Spades and Hearts" with only spades set gives "
                    // <sprite=1><sprite=4> and <sprite=0>".
                    wofQuest.progress.text =
                        quest.missionText.Replace(knockWith, string.Empty)
                            .Replace(spades,
                                string.Format("{0}{1}", spadesIcon, cardMissionData.spades ? checkIcon : string.Empty))
                            .Replace(hearts,
                                string.Format("{0}{1}", heartsIcon, cardMissionData.hearts ? checkIcon : string.Empty))
                            .Replace(clubs,
                                string.Format("{0}{1}", clubsIcon, cardMissionData.clubs ? checkIcon : string.Empty))
                            .Replace(diamonds,
                                string.Format("{0}{1}", diamondsIcon,
                                    cardMissionData.diamonds ? checkIcon : string.Empty));
                }
                else
                {
                    // Away from a panel, the whole text, with a line break after the prefix, goes
                    // into the description, and progress is hidden.
                    wofQuest.description.text =
                        quest.missionText.Replace(knockWith, string.Format("{0}\n", knockWith))
                            .Replace(spades,
                                string.Format("{0}{1}", spadesIcon, cardMissionData.spades ? checkIcon : string.Empty))
                            .Replace(hearts,
                                string.Format("{0}{1}", heartsIcon, cardMissionData.hearts ? checkIcon : string.Empty))
                            .Replace(clubs,
                                string.Format("{0}{1}", clubsIcon, cardMissionData.clubs ? checkIcon : string.Empty))
                            .Replace(diamonds,
                                string.Format("{0}{1}", diamondsIcon,
                                    cardMissionData.diamonds ? checkIcon : string.Empty));
                    wofQuest.description.lineSpacing = 0;
                    wofQuest.progress.gameObject.SetActive(false);
                }
            }
            else if (quest.missionId == 603)
            {
                // Mission id 603 reads a rank from missionData. A rank of 0 or less hides
                // progress. A rank of 5 shows "You are in 5th." unless the row is locked.
                var data = JsonUtility.FromJson<LeaderboardMissionData>(quest.missionData);
                wofQuest.description.text = quest.missionText;
                wofQuest.description.lineSpacing = -15f;
                if (data.currentRank > 0)
                {
                    wofQuest.progress.gameObject.SetActive(!isLocked);
                    wofQuest.progress.text = string.Format("You are in {0}th.", data.currentRank);
                }
                else
                {
                    wofQuest.progress.gameObject.SetActive(false);
                }
            }
            else
            {
                // All other missions show value/valueToReach, both formatted with
                // GetFormattedChipString, and progress is hidden when the row is locked.
                wofQuest.description.text = quest.missionText;
                wofQuest.description.lineSpacing = -15;
                wofQuest.progress.gameObject.SetActive(!isLocked);
                wofQuest.progress.text =
                    string.Format(progressFormat,
                        TextUtil.GetFormattedChipString(quest.value),
                        TextUtil.GetFormattedChipString(quest.valueToReach));
            }

            // Completion takes precedence over expiry. A completed row shows the check icon, with
            // the mask shown only if not expired. An expired, uncompleted row shows the cross icon
            // with the mask. Otherwise the mission sprite is used, and the icon is hidden when
            // there is none.
            if (quest.isCompleted)
            {
                wofQuest.icon.gameObject.SetActive(true);
                wofQuest.icon.sprite = wofIcons.GetCheckSprite();
                wofQuest.completeMask.SetActive(!isExpired);
            }
            else if (isExpired)
            {
                wofQuest.icon.gameObject.SetActive(true);
                wofQuest.icon.sprite = wofIcons.GetCrossSprite();
                wofQuest.completeMask.SetActive(true);
            }
            else
            {
                var sprite = wofIcons.GetSprite(quest.missionId, quest.missionData);
                if (sprite == null)
                {
                    wofQuest.icon.gameObject.SetActive(false);
                }
                else
                {
                    wofQuest.icon.gameObject.SetActive(true);
                    wofQuest.icon.sprite = sprite;
                }

                wofQuest.completeMask.SetActive(false);
            }

            // Info is written only for panels, where a null info hides the button and clears the
            // text. Wheel rows keep whatever info state they already have.
            if (isPanel)
            {
                if (questInfo == null)
                {
                    wofQuest.infoButton.gameObject.SetActive(false);
                    wofQuest.infoText.text = string.Empty;
                }
                else
                {
                    wofQuest.infoButton.gameObject.SetActive(true);
                    wofQuest.infoText.text = questInfo;
                }
            }
        }
    }
}
