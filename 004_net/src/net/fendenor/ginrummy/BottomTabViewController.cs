/*
 * Bottom panel with tabs that slides up on Open and down on Hide. Open activates the panel, shows
 * the transparent background and selects a tab. Hide starts the reverse slide, which at its end
 * deactivates the panel and destroys every child of each tab body. The openCoroutine and
 * closeCoroutine fields let either action cancel the other. Initialize sets the working mode,
 * which chooses the header labels and which tab buttons stay hidden. passiveButtons,
 * activeButtons, bodies and headerTexts are parallel arrays indexed by tab.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    public class BottomTabViewController : View {
        private const string FRIENDS_TITLE = "MY FRIENDS";

        [Inject]
        public IPeakLogger logger { get; set; }
        [Inject]
        public TransparentBackgroundController transparentBackgroundController { get; set; }
        
        [SerializeField]
        private Button[] passiveButtons;
        [SerializeField]
        private Button[] activeButtons;
        [SerializeField]
        private GameObject[] bodies;
        [SerializeField]
        private TabTitleText[] headerTexts;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private DailyLeaderboardTimer dailyLeaderboardTimer;

        /// <summary>
        /// Each field is non-null only while its slide runs, because each coroutine sets its own
        /// field back to null when it ends; null means idle.
        /// </summary>
        private IEnumerator openCoroutine, closeCoroutine;
        private WorkingMode workingMode;

        /// <summary>
        /// Until this is called, workingMode holds the enum default, Leaderboard (0).
        /// </summary>
        public void Initialize(WorkingMode workingMode) {
            this.workingMode = workingMode;
            UpdateHeaderTexts(workingMode);
        }

        /// <summary>
        /// A panel that is not active in the hierarchy is already closed. Otherwise any open slide
        /// is cancelled, and a close slide starts only if none is running, so repeated Hide calls
        /// do not stack.
        /// </summary>
        public void Hide() {
            if (!this.gameObject.activeInHierarchy)
                return;

            transparentBackgroundController.Hide();
            // The close button stays disabled until the next open slide completes.
            closeButton.interactable = false;

            if (openCoroutine != null) {
                StopCoroutine(openCoroutine);
                openCoroutine = null;
            }

            if (closeCoroutine == null) {
                closeCoroutine = CloseCoroutine();
                StartCoroutine(closeCoroutine);
            }
        }

        public void Open(int tabIndex) {
            closeButton.interactable = false;
            // Moving the panel to the last sibling draws it above its siblings in the UI
            // hierarchy.
            this.transform.SetAsLastSibling();
            this.gameObject.SetActive(true);

            // A running close must be stopped here; otherwise it would finish by deactivating the
            // panel and clearing the bodies right after this Open.
            if (closeCoroutine != null) {
                StopCoroutine(closeCoroutine);
                closeCoroutine = null;
            }

            if (openCoroutine == null) {
                openCoroutine = OpenCoroutine();
                StartCoroutine(openCoroutine);
            }

            transparentBackgroundController.Display();
            ActivateTab(tabIndex);
        }

        /// <summary>
        /// Returns true when the back press was used to close the panel, and false when the panel
        /// is already hidden so the caller can handle the press.
        /// </summary>
        public bool HandleBackButtonPress() {
            if (!this.gameObject.activeInHierarchy)
                return false;

            Hide();
            return true;
        }

        /// <summary>
        /// The loop runs up to passiveButtons.Length, so the other three arrays must be at least
        /// that long. For example, tabIndex 1 shows activeButtons[1] (not clickable),
        /// headerTexts[1] and bodies[1], and shows clickable passive buttons for tabs 0 and 2.
        /// </summary>
        public void ActivateTab(int tabIndex) {
            for (int i = 0; i < passiveButtons.Length; i++) {
                if (i == tabIndex) {
                    activeButtons[i].gameObject.SetActive(true);
                    activeButtons[i].interactable = false;

                    passiveButtons[i].gameObject.SetActive(false);
                    passiveButtons[i].interactable = false;

                    headerTexts[i].Activate();

                    bodies[i].SetActive(true);
                } else {
                    activeButtons[i].gameObject.SetActive(false);
                    activeButtons[i].interactable = false;

                    passiveButtons[i].gameObject.SetActive(true);
                    passiveButtons[i].interactable = true;

                    headerTexts[i].Deactivate();

                    bodies[i].SetActive(false);
                }
            }
            // This step overrides the loop for buttons only. Challenge mode hides tab 2's buttons
            // and Friends mode hides tabs 1 and 2, while the bodies keep the state the loop gave
            // them.
            if (workingMode == WorkingMode.Challenge) {
                activeButtons[2].gameObject.SetActive(false);
                passiveButtons[2].gameObject.SetActive(false);
            } else if (workingMode == WorkingMode.Friends) {
                activeButtons[1].gameObject.SetActive(false);
                passiveButtons[1].gameObject.SetActive(false);
                activeButtons[2].gameObject.SetActive(false);
                passiveButtons[2].gameObject.SetActive(false);
            }
        }

        public GameObject GetActiveTab() {
            return bodies[GetActiveTabIndex()];
        }

        public GameObject GetBody(int index) {
            return bodies[index];
        }

        public GameObject GetHeader(int index) {
            return activeButtons[index].gameObject;
        }

        /// <summary>
        /// Returns the first body that is active in the hierarchy. While the panel itself is
        /// inactive no body qualifies, so the method falls back to 0.
        /// </summary>
        public int GetActiveTabIndex() {
            for (int i = 0; i < bodies.Length; i++) {
                if (bodies[i].gameObject.activeInHierarchy)
                    return i;
            }

            return 0;
        }

        public void StartDailyLeaderboardCountdownTimer(long remaining) {
            dailyLeaderboardTimer.StartCountDown(remaining);
        }

        /// <summary>
        /// The panel's Y position goes from -height to 0 as t goes from 0 to 1; for example, with
        /// height 800 and t 0.5 the Y position is -400. After the slide, Y is set to exactly 0, and
        /// only then does the close button become usable.
        /// </summary>
        private IEnumerator OpenCoroutine() {
            var rectTransform = this.gameObject.GetComponent<RectTransform>();
            var xPosition = rectTransform.anchoredPosition.x;
            var height = rectTransform.rect.size.y;

            var slide = new PeakCoroutine((t) => {
                rectTransform.anchoredPosition = new Vector2(xPosition, -height + t * height);
            });
            yield return ViewUtil.BaseCoroutine(slide);

            rectTransform.anchoredPosition = new Vector2(xPosition, 0);

            closeButton.interactable = true;

            openCoroutine = null;
        }

        /// <summary>
        /// This is the reverse slide, from 0 down to -height. At the end it deactivates the panel
        /// and empties every body, so the next Open starts with empty tab bodies.
        /// </summary>
        private IEnumerator CloseCoroutine() {
            var rectTransform = this.gameObject.GetComponent<RectTransform>();
            var xPosition = rectTransform.anchoredPosition.x;
            var height = rectTransform.rect.size.y;

            var slide = new PeakCoroutine((t) => {
                rectTransform.anchoredPosition = new Vector2(xPosition, -(t * height));
            });
            yield return ViewUtil.BaseCoroutine(slide);

            rectTransform.anchoredPosition = new Vector2(xPosition, -height);
            this.gameObject.SetActive(false);
            for (int i = 0; i < bodies.Length; i++) {
                Reset(bodies[i]);
            }

            closeCoroutine = null;
        }

        private void ButtonsSetActive(bool isActive, Button[] buttons) {
            for (int i = 0; i < buttons.Length; i++) {
                buttons[i].gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// All headers are hidden first, and then each mode shows and labels its own: Challenge
        /// shows 0 and 1, Friends shows 0 only, and Leaderboard shows 0, 1 and 2.
        /// </summary>
        private void UpdateHeaderTexts(WorkingMode workingMode) {
            for (int i = 0; i < headerTexts.Length; i++) {
                headerTexts[i].gameObject.SetActive(false);
            }
            switch (workingMode) {
                case WorkingMode.Challenge:
                    headerTexts[0].gameObject.SetActive(true);
                    headerTexts[0].SetText("PLAYERS");

                    headerTexts[1].gameObject.SetActive(true);
                    headerTexts[1].SetText(FRIENDS_TITLE);
                    break;
                case WorkingMode.Friends:
                    headerTexts[0].gameObject.SetActive(true);
                    headerTexts[0].SetText(FRIENDS_TITLE);
                    break;
                case WorkingMode.Leaderboard:
                    headerTexts[0].gameObject.SetActive(true);
                    headerTexts[0].SetText("TOP 25");

                    headerTexts[1].gameObject.SetActive(true);
                    headerTexts[1].SetText(FRIENDS_TITLE);

                    headerTexts[2].gameObject.SetActive(true);
                    headerTexts[2].SetText("BEST OF DAY");
                    break;
            }
        }

        /// <summary>
        /// Unity's Destroy takes effect at the end of the frame, so childCount and the child
        /// indices stay stable while this loop runs.
        /// </summary>
        private void Reset(GameObject container) {
            for (int i = 0; i < container.transform.childCount; i++) {
                GameObject.Destroy(container.transform.GetChild(i).gameObject);
            }
        }

        public enum WorkingMode {
            Leaderboard = 0,
            Friends,
            Challenge
        };
    }
}
