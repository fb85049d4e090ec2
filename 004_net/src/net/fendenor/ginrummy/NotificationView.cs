/*
 * Shows one in-game notification banner that slides into and out of view. Present first resets all
 * optional parts. It then picks the icon, background layout, buttons and texts from the
 * notification's id and starts the open slide. For a positive timeout it also starts a one-second
 * countdown. The close button, confirm, cancel and the countdown all end in Hide, which runs the
 * hide callback, clears the current notification and starts the close slide. When that slide ends,
 * the object is deactivated and notificationCloseDelegate is called.
 */
using DG.Tweening;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.util;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class NotificationView : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// Signature of notificationCloseDelegate, called with no arguments after the close slide
        /// has finished.
        /// </summary>
        public delegate void NotificationCloseDelegate();

        /// <summary>
        /// The two banner layouts SetBackground switches between; each has its own height,
        /// background sprite and icon size.
        /// </summary>
        private enum BackgroundType
        {
            THIN,
            BOLD
        }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public PictureUtil pictureUtil { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        /// <summary>
        /// Invoked once per close, after the slide-out finishes and the GameObject has been
        /// deactivated; when null, nothing is called.
        /// </summary>
        public NotificationCloseDelegate notificationCloseDelegate;

        /// <summary>
        /// Log template filled with the GameObject name, the notification id and the shortened
        /// message.
        /// </summary>
        private const string NotificationActivatedText = "{0} activated. {1} ({2})";

        public Image icon;

        public Image background;

        public Sprite thankyou;

        public Sprite megaphone;

        public Sprite lockImage;

        public Sprite sam;

        public Sprite sadSam;

        public Sprite wheel;

        public Sprite boldBackground;

        public Sprite thinBackground;

        [SerializeField]
        private Sprite chatUnlockSprite;

        [SerializeField]
        private Sprite autoSortUnlockSprite;

        /// <summary>
        /// Shown in the user image first, before the profile picture request for user and inbox
        /// notifications.
        /// </summary>
        public Texture2D defaultUserImage;

        public GameObject button;

        public GameObject confirmButton;

        public GameObject cancelButton;

        public GameObject closeButton;

        public TextMeshProUGUI confirmButtonText;

        public TextMeshProUGUI infoText;

        public TextMeshProUGUI permissionInfoText;

        public AnimationCurve displayInterpolation;

        public GameObject userImageParentObject;

        public RawImage userImage;

        /// <summary>
        /// Set near the end of Present and cleared in Hide; confirm, cancel and the countdown read
        /// their callbacks from it.
        /// </summary>
        public Notification currentNotification { get; private set; }

        /// <summary>
        /// Kept as the enumerator so StopCoroutine can stop this exact countdown; it is null
        /// whenever no countdown runs, which Present checks before starting one.
        /// </summary>
        private IEnumerator timeoutCoroutine;

        /// <summary>
        /// Handle of the running open or close slide, so a new Present can stop it before starting
        /// its own.
        /// </summary>
        private Coroutine toggleCoroutine;

        /// <summary>
        /// Slide distance: the view sits at y = height * (1 - ratio), so a curve value of 0 puts it
        /// at y = height and 1 puts it at y = 0.
        /// </summary>
        private float height;

        private float xPosition;

        private RectTransform rectTransform;

        protected override void Awake()
        {
            base.Awake();
            // Caches the RectTransform and its starting height and x position; they are read only
            // here, so a later SetBackground resize does not change how far ToggleAnimation slides
            // the view.
            rectTransform = gameObject.transform as RectTransform;
            height = rectTransform.sizeDelta.y;
            xPosition = rectTransform.anchoredPosition.x;
        }



        public void BuyButtonPressed()
        {
            // Opens the coin purchase view with the "PurchaseToUnlock" key; Hide is not called, so
            // the notification stays up.
            BuyCoinsView.PresentBuyCoinsView("PurchaseToUnlock", false);
        }

        public void CloseButtonPressed()
        {
            // Closing by the close button runs the notification's hideCallback, unlike confirm and
            // cancel, which clear it first.
            Hide();
        }

        public void Present(Notification notification)
        {
            // The object is activated before anything else because StartCoroutine further down
            // needs an active GameObject.
            audioManager.PlaySfx(notification.audioClipName);
            gameObject.SetActive(true);
            LogNotification(notification);
            // Restores the defaults (close button shown, optional parts hidden, infoText on, thin
            // layout) so nothing from the previous notification carries over; each case below only
            // changes what differs.
            ResetNotificationObjects();
            switch (notification.id)
            {
                // Cases that call SetBackground(BOLD) switch to the 198-high layout; the others
                // keep the 125-high thin layout set by the reset.
                case Notification.NotificationId.ThankYou:
                    SetBackground(BackgroundType.BOLD);
                    icon.enabled = true;
                    icon.sprite = thankyou;
                    break;
                case Notification.NotificationId.Lock:
                    icon.enabled = true;
                    icon.sprite = lockImage;
                    break;
                // No icon; the extra button is shown instead.
                case Notification.NotificationId.PurchaseToUnlock:
                    icon.enabled = false;
                    button.SetActive(true);
                    break;
                case Notification.NotificationId.SamTip:
                    SetBackground(BackgroundType.BOLD);
                    icon.enabled = true;
                    icon.sprite = sam;
                    break;
                // Shows the default picture at once, then asks PictureUtil for this user's profile
                // picture into the same RawImage.
                case Notification.NotificationId.UserJoinedLeft:
                    icon.enabled = false;
                    userImage.texture = defaultUserImage;
                    userImageParentObject.SetActive(true);
                    pictureUtil.RequestUserProfilePicture(notification.user, userImage);
                    break;
                // Permission prompts swap the plain text for permissionInfoText and hide the close
                // button, so confirm and cancel are the buttons left to answer with.
                case Notification.NotificationId.PermissionInfo:
                    SetBackground(BackgroundType.BOLD);
                    icon.enabled = true;
                    icon.sprite = sam;
                    confirmButton.SetActive(true);
                    cancelButton.SetActive(true);
                    closeButton.SetActive(false);
                    permissionInfoText.enabled = true;
                    infoText.enabled = false;
                    permissionInfoText.text = notification.message;
                    confirmButtonText.text = "Allow them";
                    break;
                // Same layout as PermissionInfo; only the confirm label differs.
                case Notification.NotificationId.PermissionGoToSettings:
                    SetBackground(BackgroundType.BOLD);
                    icon.enabled = true;
                    icon.sprite = sam;
                    confirmButton.SetActive(true);
                    cancelButton.SetActive(true);
                    closeButton.SetActive(false);
                    permissionInfoText.enabled = true;
                    infoText.enabled = false;
                    permissionInfoText.text = notification.message;
                    confirmButtonText.text = "Go to settings";
                    break;
                case Notification.NotificationId.Sorry:
                    icon.enabled = true;
                    icon.sprite = sadSam;
                    break;
                case Notification.NotificationId.NoChatOnTournament:
                    SetBackground(BackgroundType.BOLD);
                    icon.enabled = true;
                    icon.sprite = sadSam;
                    break;
                case Notification.NotificationId.Congratulation:
                    icon.enabled = true;
                    icon.sprite = sam;
                    break;
                case Notification.NotificationId.QuestEvent:
                    SetBackground(BackgroundType.BOLD);
                    icon.enabled = true;
                    icon.sprite = wheel;
                    break;
                case Notification.NotificationId.QuestEventFinished:
                    SetBackground(BackgroundType.BOLD);
                    icon.enabled = true;
                    icon.sprite = sam;
                    break;
                // Shows a confirm button labelled BUY COINS but no cancel button, and the close
                // button stays on from the reset; confirm runs the notification's confirmCallback.
                case Notification.NotificationId.InsufficientChips:
                    SetBackground(BackgroundType.BOLD);
                    permissionInfoText.enabled = true;
                    permissionInfoText.text = notification.message;
                    infoText.enabled = false;
                    icon.enabled = true;
                    icon.sprite = sadSam;
                    confirmButton.SetActive(true);
                    confirmButtonText.text = "BUY COINS";
                    break;
                // Hides the close button without showing any other button, so the view offers no
                // button to dismiss it.
                case Notification.NotificationId.AutoSortTrial:
                    closeButton.SetActive(false);
                    icon.enabled = true;
                    icon.sprite = sam;
                    break;
                case Notification.NotificationId.AutoSortUnlock:
                    icon.enabled = true;
                    icon.sprite = sam;
                    break;
                // Like UserJoinedLeft, but requests the picture by uid rather than by user object.
                case Notification.NotificationId.InboxMessage:
                    icon.enabled = false;
                    userImage.texture = defaultUserImage;
                    userImageParentObject.SetActive(true);
                    pictureUtil.RequestUserIdProfilePicture(notification.uid, userImage);
                    break;
                case Notification.NotificationId.NoRewardedAd:
                    icon.enabled = true;
                    icon.sprite = sadSam;
                    break;
                // These two set the thin layout explicitly, as the reset already does, and use the
                // chest reward unlock sprites.
                case Notification.NotificationId.ChestRewardAutoSort:
                    SetBackground(BackgroundType.THIN);
                    icon.enabled = true;
                    icon.sprite = autoSortUnlockSprite;
                    break;
                case Notification.NotificationId.ChestRewardChat:
                    SetBackground(BackgroundType.THIN);
                    icon.enabled = true;
                    icon.sprite = chatUnlockSprite;
                    break;
                // Any id not listed gets the megaphone icon with the default thin layout.
                default:
                    icon.enabled = true;
                    icon.sprite = megaphone;
                    break;
            }

            // Always filled, even in the cases that disable infoText and show the message through
            // permissionInfoText instead.
            infoText.text = notification.message;
            currentNotification = notification;
            // Moves the view to the end of its parent's children, so it renders on top of its
            // siblings in the UI.
            gameObject.transform.SetAsLastSibling();

            // Stops a slide still in progress so two coroutines never write the position at once;
            // the open slide then restarts from the curve's start.
            if (toggleCoroutine != null)
            {
                StopCoroutine(toggleCoroutine);
            }
            toggleCoroutine = StartCoroutine(ToggleAnimation(true));

            // Starts a countdown only if none is running; an earlier one keeps going, and its Hide
            // closes whichever notification is current at that moment.
            if (notification.timeout > 0 && timeoutCoroutine == null)
            {
                timeoutCoroutine = Timeout(notification.timeout);
                StartCoroutine(timeoutCoroutine);
            }

            // Runs after the view is laid out and the open slide has begun.
            if (notification.presentCallback != null)
            {
                notification.presentCallback.Invoke();
            }
        }

        private void LogNotification(Notification notification)
        {
            // The message is cut with Truncate(128) and newlines become spaces, so each activation
            // logs on a single line.
            logger.I(string.Format(NotificationActivatedText, name, notification.id, notification.message.Truncate(128).Replace('\n', ' ')));
        }

        private void ResetNotificationObjects()
        {
            closeButton.SetActive(true);
            userImageParentObject.SetActive(false);
            button.SetActive(false);
            confirmButton.SetActive(false);
            cancelButton.SetActive(false);
            permissionInfoText.enabled = false;
            infoText.enabled = true;
            // Re-applies the thin sizes as well, since a previous BOLD notification leaves the
            // taller layout on the same RectTransform.
            SetBackground(BackgroundType.THIN);
        }

        private void SetBackground(BackgroundType type)
        {
            // This is the view's own RectTransform, the one cached in Awake; Vector2 is a struct,
            // so the edited copies are written back at the end.
            RectTransform backgroundImageRect = GetComponent<RectTransform>();
            Vector2 sizeDelta = backgroundImageRect.sizeDelta;
            Vector2 anchoredPos = backgroundImageRect.anchoredPosition;
            Vector2 sizeDeltaIcon = icon.rectTransform.sizeDelta;
            Vector2 offsetMinIcon = icon.rectTransform.offsetMin;
            switch (type)
            {
                // Thin layout is 125 high with an 87-wide icon whose lower edge sits 23.6 above
                // its anchor; the bold layout uses 198, 160 and 5.
                case BackgroundType.THIN:
                    background.sprite = thinBackground;
                    sizeDelta.y = 125;
                    // Anchored y equals the new height, the same y = height that ToggleAnimation
                    // gives for a curve value of 0; the slide started right after in Present
                    // overwrites it on its first step.
                    anchoredPos.y = 125;
                    sizeDeltaIcon.x = 87;
                    offsetMinIcon.y = 23.6f;
                    break;
                case BackgroundType.BOLD:
                    background.sprite = boldBackground;
                    sizeDelta.y = 198;
                    anchoredPos.y = 198;
                    sizeDeltaIcon.x = 160;
                    offsetMinIcon.y = 5f;
                    break;
            }

            backgroundImageRect.sizeDelta = sizeDelta;
            backgroundImageRect.anchoredPosition = anchoredPos;
            icon.rectTransform.sizeDelta = sizeDeltaIcon;
            icon.rectTransform.offsetMin = offsetMinIcon;
        }

        public void ConfirmPressed()
        {
            if (currentNotification != null && currentNotification.confirmCallback != null)
            {
                currentNotification.confirmCallback.Invoke();
                // Confirm replaces the hide callback: clearing it means Hide below does not also
                // run hideCallback. Without a confirmCallback, hideCallback still runs.
                currentNotification.hideCallback = null;
            }
            Hide();
        }

        public void CancelPressed()
        {
            if (currentNotification != null && currentNotification.cancelCallback != null)
            {
                currentNotification.cancelCallback.Invoke();
                // As with confirm, a cancelCallback replaces hideCallback for this close.
                currentNotification.hideCallback = null;
            }
            Hide();
        }

        private void Hide()
        {
            // Stops the countdown first so it cannot later call Hide on this or a following
            // notification.
            if (timeoutCoroutine != null)
            {
                StopCoroutine(timeoutCoroutine);
                timeoutCoroutine = null;
            }

            // Starts the slide-out; once it ends, the GameObject is deactivated and
            // notificationCloseDelegate runs.
            toggleCoroutine = StartCoroutine(ToggleAnimation(false));

            if (currentNotification != null && currentNotification.hideCallback != null)
            {
                currentNotification.hideCallback.Invoke();
            }

            // After this, ConfirmPressed and CancelPressed find no callbacks and only run Hide.
            currentNotification = null;

            logger.I(string.Format("{0} deactivated.", name));
        }

        /// <summary>
        /// Slides the view over 0.2 s: timeRatio runs from 0 to 1 (reversed when closing), the
        /// curve maps it to ratio, and y = height * (1 - ratio). With height 200 and a curve giving
        /// 0.5 at 0.1 s, y is 100.
        /// </summary>
        private IEnumerator ToggleAnimation(bool opening)
        {
            float currentDuration = 0f;
            float duration = 0.2f;

            while (currentDuration <= duration)
            {
                float timeRatio = currentDuration / duration;

                // Closing plays the same curve backwards, from 1 down to 0.
                timeRatio = opening ? timeRatio : (1 - timeRatio);

                float ratio = displayInterpolation.Evaluate(timeRatio);
                rectTransform.anchoredPosition = new Vector2(xPosition, height * (1 - ratio));

                // Frame times rarely land exactly on 0.2 s, so the loop usually stops short of the
                // end value, and the lines after it snap to that value.
                currentDuration += Time.deltaTime;
                yield return null;
            }

            float finalRatio = displayInterpolation.Evaluate(opening ? 1f : 0f);
            rectTransform.anchoredPosition = new Vector2(xPosition, height * (1 - finalRatio));

            if (!opening)
            {
                // Closing only: deactivate, re-enable the icon that some cases turn off, then
                // notify the close delegate.
                gameObject.SetActive(false);
                icon.enabled = true;

                if (notificationCloseDelegate != null)
                {
                    notificationCloseDelegate();
                }
            }
        }

        /// <summary>
        /// Counts whole seconds with WaitForSeconds, which follows scaled game time, and reports
        /// the seconds left to countdownAction after each tick. For a timeout of 3 it reports 2, 1
        /// and 0, then calls Hide.
        /// </summary>
        private IEnumerator Timeout(int duration)
        {
            int currentDuration = 0;
            int deltaTime = 1;
            while (currentDuration < duration)
            {
                yield return new WaitForSeconds(deltaTime);
                currentDuration += deltaTime;
                if (currentNotification.countdownAction != null)
                {
                    currentNotification.countdownAction.Invoke(duration - currentDuration);
                }
            }
            Hide();
        }
    }
}
