/*
 * Shows a player's profile popup for the User held in user, with friend add and remove buttons,
 * crown and flag display toggles for the local player, an A/B test listing on ad-hoc builds and an
 * animated gin/knock ratio ring. ResetPopup puts every animated element back to zero scale or zero
 * fill, and it runs in Awake and again in Restore so each showing starts from the same state.
 * ActivateAnimation first decides which buttons and toggles are active from user and userModel,
 * then animates them in, then shows the win streak and fills the ring from ginRatio. The add and
 * remove buttons dispatch a signal with the user's uid as a string and then dismiss the popup.
 */
using System.Collections;
using System.Text;
using Facebook.Unity;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wellezo.GinRummyPlus.Analytics;

namespace net.fendenor.ginrummy {
    public class UserProfilePopup : Popup {
        public const string ginner = "ginner";
        public const string knocker = "knocker";
        [InjectAttribute]
        public AddFriendRequestSignal addFriendRequestSignal { get; set; }
        [InjectAttribute]
        public RemoveFriendRequestSignal removeFriendRequestSignal { get; set; }
        [InjectAttribute]
        public UserModel userModel { get; set; }
        [InjectAttribute]
        public ChangeCrownDisplayRequestSignal ChangeCrownDisplayRequestSignal { get; set; }
        [InjectAttribute]
        public ChangeFlagDisplayRequestSignal ChangeFlagDisplayRequestSignal { get; set; }
        [InjectAttribute]
        public SettingsAnalytics SettingsAnalytics { get; set; }
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI dateText;
        public TextMeshProUGUI chipText;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI levelNameText;
        public TextMeshProUGUI highestWinText;
        public TextMeshProUGUI ginKnockText;
        public TextMeshProUGUI highestJackpotText;
        public TextMeshProUGUI winLostText;
        public TextMeshProUGUI undercutText;
        public TextMeshProUGUI jackpotText;
        public TextMeshProUGUI ginKnockRatioText;
        public TextMeshProUGUI abTestText;
        public Image greenImage;
        public Image orangeImage;
        public Image sparkImage;
        public RawImage userImage;
        public Texture2D defaultUserTexture;
        public Button cancelButton;
        public Button addButton;
        public Button removeButton;
        [SerializeField]
        private Toggle crownToggle;
        [SerializeField]
        private Toggle flagToggle;
        public float ginRatio;
        public User user;
        public Crown crown;
        public Flag flag;
        public WinStreak winStreak;

        protected override void Awake() {
            base.Awake();
            ResetPopup();
        }

        /// <summary>
        /// Buttons and toggles start at zero scale because the opening animations grow them, and
        /// the ring starts empty with the spark at the centre so GinKnockRatioAnimation sweeps from
        /// zero. Re-enabling add and remove undoes the interactable = false set by their press
        /// handlers.
        /// </summary>
        private void ResetPopup() {
            greenImage.fillAmount = 0;
            orangeImage.fillAmount = 0;
            sparkImage.transform.localPosition = GinRummyConstants.VECTOR_ZERO;
            cancelButton.transform.localScale = GinRummyConstants.VECTOR_ZERO;
            addButton.transform.localScale = GinRummyConstants.VECTOR_ZERO;
            removeButton.transform.localScale = GinRummyConstants.VECTOR_ZERO;
            crownToggle.transform.localScale = GinRummyConstants.VECTOR_ZERO;
            flagToggle.transform.localScale = GinRummyConstants.VECTOR_ZERO;
            userImage.texture = defaultUserTexture;
            addButton.interactable = true;
            removeButton.interactable = true;
        }

        /// <summary>
        /// The setup calls must run before GetActiveSelectable, which picks a button from the
        /// active state they set. The base animation and both toggles run without being awaited;
        /// the cancel button is awaited, then the add or remove button if one is active, and only
        /// after that come the win streak and the ratio ring.
        /// </summary>
        protected override IEnumerator ActivateAnimation() {
            winStreak.Hide();
            DisplayABTests();
            SetActiveButtonAccordingToFriendshipStatus();
            SetupCrownToggle();
            SetupFlagToggle();
            Selectable activeSelectable = GetActiveSelectable();
            StartCoroutine(base.ActivateAnimation());
            StartCoroutine(OpeningAnimation(crownToggle.gameObject, componentOpeningTime, componentDelayTime, 1));
            StartCoroutine(OpeningAnimation(flagToggle.gameObject, componentOpeningTime, componentDelayTime, 1));
            yield return StartCoroutine(OpeningAnimation(cancelButton.gameObject, componentOpeningTime, componentDelayTime, 1));
            if (activeSelectable != null) {
                yield return StartCoroutine(OpeningAnimation(activeSelectable.gameObject, componentOpeningTime, 0, 1));
            }
            winStreak.Show(user);
            yield return StartCoroutine(GinKnockRatioAnimation());
        }

        /// <summary>
        /// Closes in reverse order: the active friend button, then cancel, then the base popup
        /// animation. The toggles are not animated here; ResetPopup scales them back to zero on
        /// Restore.
        /// </summary>
        protected override IEnumerator DeactivateAnimation() {
            Selectable activeSelectable = GetActiveSelectable();
            if (activeSelectable != null) {
                yield return StartCoroutine(ClosingAnimation(activeSelectable.gameObject, componentClosingTime, 0, 1));
            }
            yield return StartCoroutine(ClosingAnimation(cancelButton.gameObject, componentClosingTime, 0, 1));
            yield return StartCoroutine(base.DeactivateAnimation());
        }

        public override void Restore() {
            ResetPopup();
            base.Restore();
        }

        /// <summary>
        /// Disabling the button before dispatching blocks repeat taps while the popup closes.
        /// </summary>
        public void AddButtonPressed() {
            addButton.interactable = false;
            addFriendRequestSignal.Dispatch(user.uid.ToString());
            Dismiss();
        }

        public void RemoveButtonPressed() {
            removeButton.interactable = false;
            removeFriendRequestSignal.Dispatch(user.uid.ToString());
            Dismiss();
        }

        public void CancelButtonPressed() {
            Dismiss();
        }

        /// <summary>
        /// Hides the base Dismiss with new, so only calls made through a UserProfilePopup reference
        /// send the settings-profile analytics event, and it is sent only when the profile shown is
        /// the local player's.
        /// </summary>
        public new void Dismiss() {
            base.Dismiss();
            if (userModel.IsMe(user.uid)) {
                SettingsAnalytics.SendSettingsProfileEvent();
            }
        }

        public void HideGinKnockRatioComponents() {
            ginKnockRatioText.gameObject.SetActive(false);
            greenImage.gameObject.SetActive(false);
            orangeImage.gameObject.SetActive(false);
            sparkImage.gameObject.SetActive(false);
        }

        public void ShowGinKnockRatioComponents() {
            ginKnockRatioText.gameObject.SetActive(true);
            greenImage.gameObject.SetActive(true);
            orangeImage.gameObject.SetActive(true);
            sparkImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// The crown toggle appears only on the local player's own profile and only when that user
        /// has a non-empty Crown value; its isOn mirrors IsCrownEnabled. Any other profile hides
        /// it.
        /// </summary>
        private void SetupCrownToggle() {
            if (userModel.IsMe(user.uid)) {
                if (string.IsNullOrEmpty(user.Crown) == false) {
                    crownToggle.gameObject.SetActive(true);
                    crownToggle.isOn = user.IsCrownEnabled;
                } else {
                    crownToggle.gameObject.SetActive(false);
                }
            } else {
                crownToggle.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same rule as SetupCrownToggle, applied to the Flag value and IsFlagEnabled.
        /// </summary>
        private void SetupFlagToggle() {
            if (userModel.IsMe(user.uid)) {
                if (string.IsNullOrEmpty(user.Flag) == false) {
                    flagToggle.gameObject.SetActive(true);
                    flagToggle.isOn = user.IsFlagEnabled;
                } else {
                    flagToggle.gameObject.SetActive(false);
                }
            } else {
                flagToggle.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Own profile: neither button is shown. A user found among the friends gets only the
        /// remove button, disabled when IsInstalledFriend returns true. Anyone else gets only the
        /// add button, enabled as CanSendFriendRequest decides for the uid string.
        /// </summary>
        private void SetActiveButtonAccordingToFriendshipStatus() {
            if (userModel.user.uid == user.uid) {
                addButton.gameObject.SetActive(false);
                removeButton.gameObject.SetActive(false);
                return;
            }
            Friend friend = userModel.GetFriendWithUserId(user.uid);
            if (friend != null) {
                addButton.gameObject.SetActive(false);
                removeButton.gameObject.SetActive(true);
                removeButton.interactable = !friend.IsInstalledFriend();
            } else {
                addButton.gameObject.SetActive(true);
                removeButton.gameObject.SetActive(false);
                addButton.interactable = userModel.CanSendFriendRequest(user.uid.ToString());
            }
        }

        /// <summary>
        /// After SetActiveButtonAccordingToFriendshipStatus at most one of the two buttons is
        /// active. On the player's own profile this returns null and both animations skip the
        /// button step.
        /// </summary>
        private Selectable GetActiveSelectable() {
            if (addButton.gameObject.activeInHierarchy) {
                return addButton;
            }
            if (removeButton.gameObject.activeInHierarchy) {
                return removeButton;
            }
            return null;
        }

        /// <summary>
        /// Toggle callbacks only forward the new state as a signal; user is not changed here.
        /// </summary>
        public void OnCrownTogglePressed(bool isActive) {
            ChangeCrownDisplayRequestSignal.Dispatch(isActive);
        }

        public void OnFlagTogglePressed(bool isActive) {
            ChangeFlagDisplayRequestSignal.Dispatch(isActive);
        }

        /// <summary>
        /// Over one second the green fill grows to ginRatio, the orange fill to 1 - ginRatio, and
        /// the spark rides the rim at the end of the orange arc. Elapsed time is added before it is
        /// used and Mathf.Lerp clamps its t, so the last frame lands on the targets even when the
        /// loop overshoots the duration.
        /// </summary>
        IEnumerator GinKnockRatioAnimation() {
            float knockRatio = (1 - ginRatio);
            float currentDuration = 0f;
            float rotationDuration = 0.5f;
            float duration = 1f;
            Transform sparkT = sparkImage.transform;
            while (currentDuration <= duration) {
                currentDuration = currentDuration + Time.deltaTime;
                greenImage.fillAmount = Mathf.Lerp(0, ginRatio, (currentDuration) / duration);
                orangeImage.fillAmount = Mathf.Lerp(0, knockRatio, (currentDuration) / duration);
                // Angle in radians from the orange fill: with ginRatio 0.7 the orange ends at 0.3,
                // so angle = 2π − 0.6π − π/2 = 0.9π, giving cos ≈ −0.95 and sin ≈ 0.31.
                float angle = (Mathf.PI * 2 - (Mathf.PI * 2) * orangeImage.fillAmount) - Mathf.PI / 2;
                float radiusRatio = 0.47f;
                // The radius is 0.47 of the orange image width, and positions are rounded to whole
                // units.
                float yPos = Mathf.Round(orangeImage.rectTransform.sizeDelta.x * radiusRatio * Mathf.Sin(angle));
                float xPos = Mathf.Round(orangeImage.rectTransform.sizeDelta.x * radiusRatio * Mathf.Cos(angle));
                sparkT.localPosition = new Vector3(xPos, yPos, 0);
                yield return null;
            }
            // Second phase spins the spark about its own z axis for rotationDuration.
            currentDuration = 0f;
            while (currentDuration <= rotationDuration) {
                currentDuration = currentDuration + Time.deltaTime;
                float angle = Mathf.Lerp(0, 360, (currentDuration) / duration);
                sparkT.localEulerAngles = new Vector3(0, 0, angle);
                yield return null;
            }
        }

        /// <summary>
        /// The UID line and one "name = group" line per entry of userModel.abTests are shown only
        /// on ad-hoc builds and only on the local player's own profile; otherwise the text is
        /// hidden.
        /// </summary>
        private void DisplayABTests() {
            if (BuildInfo.isAdhocBuild() && user.uid == userModel.user.uid) {
                StringBuilder abTest = new StringBuilder();
                abTest.Append(string.Format("{0} = {1}\n", "UID: ", userModel.UserId));
                for (int i = 0; i < userModel.abTests.Count; i++) {
                    ABTest test = userModel.abTests[i];
                    abTest.Append(string.Format("{0} = {1}\n", test.name, test.group));
                }
                abTestText.gameObject.SetActive(true);
                abTestText.text = abTest.ToString();
            } else {
                abTestText.gameObject.SetActive(false);
            }
        }
    }
}
