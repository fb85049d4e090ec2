/*
 * Scroller cell for one locked-feature unlock offer. SetData turns the cell's unlock index into a
 * feature type, takes the first unlock entry for that feature and fills in a randomly chosen
 * header and description, the day count and the gem price. Pressing the button disables it, adds a
 * loading widget and passes the unlock and its type back to the owning tab. The unlock button
 * pulses while the cell is enabled.
 */
using System.Collections;
using EnhancedUI.EnhancedScroller;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace net.fendenor.ginrummy {
    public class ExclusiveUnlockOfferCell : EnhancedScrollerCellView
    {
        [SerializeField]
        private Image iconImage;

        [SerializeField]
        private Sprite privateTableSprite;

        [SerializeField]
        private Sprite autoSortSprite;

        [SerializeField]
        private Sprite chatSprite;

        [SerializeField]
        private TextMeshProUGUI headerText;

        [SerializeField]
        private TextMeshProUGUI descriptionText;

        [SerializeField]
        private Button unlockButton;

        [SerializeField]
        private TextMeshProUGUI buttonUnlockTimeText;

        [SerializeField]
        private TextMeshProUGUI buttonUnlockPriceText;

        [SerializeField]
        private Image gapImage;

        [SerializeField]
        private Image gemImage;

        /// <summary>
        /// Kept from SetData so OnButtonPressed can return the same unlock and type; type is 0 for
        /// private table, 1 for auto sort and 2 for chat.
        /// </summary>
        FeatureUnlock featureUnlock;
        int type;

        Action<FeatureUnlock, int> action;

        /// <summary>
        /// Header and description arrays of one feature are read with the same random index, so a
        /// header always comes with its matching description.
        /// </summary>
        string[] privateTableHeaderStrings = new string[] { "Prefer Playing With Friends Over Random Players?",
                                                            "Free Chat, STRAIGHT GIN Mode, New Theme and Much More!",
                                                            "Wanna Make Your Own Rules & Play STRAIGHT GIN Mode?"};

        string[] privateTableDescStrings = new string[] {"So, create your own Private table with custom options to challenge your friends!",
                                                         "Create your own Private table with custom options to challenge your friends, or any player of your choice.",
                                                         "So, create your own Private table with custom options to challenge your friends, or any player of your choice."};

        string[] autoSortHeaderStrings = new string[] {"Are you not sure which is best to go gin?",
                                                          "Losing time & get stressed on your turn to rearrange cards?",
                                                          "Would you like to catch lower deadwood on every game?"};

        string autoSortDescString = "Let “AUTO SORT“ button do for you! ";

        string[] chatHeaderStrings = new string[] {"Would you like to get new friends at the table?",
                                                      "Would you like to express yourself to your rival at the table?"};

        string[] chatDescStrings = new string[] {"Let's unlock chat & get new friends!",
                                                    "Let's unlock chat & express yourself!"};

        public void SetData(int index, UserModel userModel, Action<FeatureUnlock, int> action) {
            // With no model or locked-feature data the cell keeps whatever it showed before.
            if (userModel == null || userModel.lockedFeatures == null) {
                return;
            }

            // Cells are recycled, so the loading widget and disabled button left by an earlier
            // press are undone here.
            LoadingWidget.Remove(unlockButton.gameObject);
            unlockButton.interactable = true;
            // Random.Range with ints excludes the upper bound, giving 0–2 and 0–1, which match the
            // three- and two-entry arrays.
            int indexForPrivate = UnityEngine.Random.Range(0, 3);
            int indexForChat = UnityEngine.Random.Range(0, 2);

            type = GetTypeFromIndex(index, userModel);

            switch(type) {
                case 0:
                    // Each case shows the first unlock entry of that feature's list.
                    featureUnlock = userModel.lockedFeatures.data.private_table[0];
                    iconImage.sprite = privateTableSprite;
                    headerText.text = privateTableHeaderStrings[indexForPrivate];
                    descriptionText.text = privateTableDescStrings[indexForPrivate];
                    break;
                case 1:
                    featureUnlock = userModel.lockedFeatures.data.auto_card_sort[0];
                    iconImage.sprite = autoSortSprite;
                    // The auto sort headers also have three entries, so they reuse the
                    // private-table index; auto sort has one fixed description.
                    headerText.text = autoSortHeaderStrings[indexForPrivate];
                    descriptionText.text = autoSortDescString;
                    break;
                case 2:
                    featureUnlock = userModel.lockedFeatures.data.chat[0];
                    iconImage.sprite = chatSprite;
                    headerText.text = chatHeaderStrings[indexForChat];
                    descriptionText.text = chatDescStrings[indexForChat];
                    break;
            }

            this.action = action;
            // E.g. an unlock of 7 days costing 30 gems shows "FOR 7 DAYS" and "30".
            buttonUnlockTimeText.text = string.Format("FOR {0} DAYS", featureUnlock.durationInDays);
            buttonUnlockPriceText.text = featureUnlock.gems.ToString();
            iconImage.SetNativeSize();
        }

        void OnEnable()
        {
            StartCoroutine(PulsateUnlockButton());
        }

        void OnDisable()
        {
            StopCoroutine(PulsateUnlockButton());
        }

        IEnumerator PulsateUnlockButton()
        {
            // Resets the scale before pulsing, so the button starts from normal size each time the
            // cell is enabled.
            unlockButton.transform.localScale = Vector3.one;
            float switchDuration = 7f;
            yield return new WaitForSeconds(0.1f);
            // Loops until the coroutine is stopped, with 7 as the duration argument of each
            // heartbeat.
            while (true)
            {
                yield return ViewUtil.HeartbeatCoroutine(unlockButton.gameObject, switchDuration);
            }
        }

        /// <summary>
        /// Skips features the player already has. With private table active or on trial, index 0
        /// becomes 1 (auto sort); a 1 then becomes 2 (chat) if auto sort is active. E.g. both
        /// active: 0 → 1 → 2.
        /// </summary>
        private int GetTypeFromIndex(int index, UserModel userModel) {
            index += (userModel.features.private_table.active || userModel.features.private_table.trial.active) ? 1 : 0;

            if (index == 1)
                index += (userModel.features.auto_card_sort.active) ? 1 : 0;

            return index;
        }

        public void OnButtonPressed() {
            unlockButton.interactable = false;
            // The loading widget is attached to the button, and the price, time, gap and gem
            // objects are passed in with it.
            LoadingWidget.Add(unlockButton.gameObject, new Vector2(50, 50), 0f, new GameObject[] {
                buttonUnlockPriceText.gameObject,
                buttonUnlockTimeText.gameObject,
                gapImage.gameObject,
                gemImage.gameObject
            });
            unlockButton.interactable = false;
            // Returns the unlock chosen in SetData to the tab's callback.
            action.Invoke(featureUnlock, type);
        }
    }
}
