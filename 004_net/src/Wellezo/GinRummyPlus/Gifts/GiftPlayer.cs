/*
 * Table widget showing the gift currently attached to the player's or the opponent's seat. Show
 * swaps the sprite only when the id changes, using defaultSprite for id 0, and makes the widget
 * opaque; Hide only drops the alpha and keeps the id. GiftSetTableVisibilitySignal toggles the
 * GameObject and, when showing it, tries ShowCountdown. ShowCountdown fades in the remaining gift
 * time for the player's own non-default gift, at most once per instance, and fades it out six
 * seconds later. Animate picks an animator trigger from the side that sent the gift.
 */
using net.fendenor.ginrummy;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Wellezo.GinRummyPlus.Gifts
{
    public class GiftPlayer : View
    {
        /// <summary>
        /// Trigger ids are hashed once and shared by all instances.
        /// </summary>
        private static readonly int FromPlayer = Animator.StringToHash("fromPlayer");
        private static readonly int FromOpponent = Animator.StringToHash("fromOpponent");

        public enum GiftOwner
        {
            Player,
            Opponent
        }

        [SerializeField]
        private GiftOwner owner;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private SpriteDatabase giftDatabase;
        [SerializeField]
        private Sprite defaultSprite;
        [SerializeField]
        private Image gift;
        [SerializeField]
        private Animator animator;

        [Header("Countdown")]
        [SerializeField]
        private CanvasGroup countdownCg;
        [SerializeField]
        private Countdown countdown;
        private bool countdownShown;

        private int currentGiftId;

        [Inject]
        public GiftSetTableVisibilitySignal GiftSetTableVisibilitySignal { get; set;}

        [Inject]
        public GiftManager GiftManager { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

        [Inject]
        public GameModel GameModel { get; set; }

        protected override void Awake()
        {
            base.Awake();
            // The listener is added in Awake and removed only in OnDestroy. It stays attached
            // while the GameObject is inactive, so the same signal can turn the widget back on.
            GiftSetTableVisibilitySignal.AddListener(OnGiftVisibilityChanged);
        }

        private void OnGiftVisibilityChanged(bool isVisible)
        {
            gameObject.SetActive(isVisible);

            if (isVisible)
            {
                ShowCountdown();
            }
        }

        protected override void OnDestroy()
        {
            GiftSetTableVisibilitySignal.RemoveListener(OnGiftVisibilityChanged);
            base.OnDestroy();
        }

        public void Hide()
        {
            canvasGroup.alpha = 0f;
        }

        public void Show(int id)
        {
            // Repeated calls with the same id are ignored. Because currentGiftId starts at 0,
            // Show(0) on a fresh instance changes neither the sprite nor the alpha.
            if (id == currentGiftId)
            {
                return;
            }
            
            currentGiftId = id;

            gift.sprite = currentGiftId == 0 ? defaultSprite : giftDatabase.GetSprite(id);

            canvasGroup.alpha = 1f;
        }

        public void ShowCountdown()
        {
            // Shown at most once per instance, since countdownShown is never reset. The early
            // exits for the opponent seat, no gift, or no countdown leave the flag false, so a
            // later call can still show it.
            if (countdownShown)
            {
                return;
            }
            
            if(owner == GiftOwner.Opponent)
            {
                return;
            }

            if (currentGiftId == 0)
            {
                return;
            }

            if (countdown == null)
            {
                return;
            }

            countdownCg.alpha = 0f;

            var t = (UserModel.user.GetRemainingGiftTime());
            
            // A remaining time of zero or less shows nothing and leaves countdownShown false. The
            // countdown stays invisible because its alpha was set to 0 above.
            if (t <= 0)
            {
                return;
            }

            countdown.SetRemainingTime(t);
            countdown.StartCountdown();
            // Fades in over 0.2 s while a second tween waits 6 s and then fades out over 0.2 s, so
            // the countdown stays fully visible from about 0.2 s to 6 s.
            countdownCg.DOFade(1f, 0.2f);
            countdownCg.DOFade(0f, 0.2f).SetDelay(6f);
            countdownShown = true;
        }

        public void Reset()
        {
            // If the current id is already 0, this does nothing, and it does not restore the alpha
            // after Hide.
            Show(0);
        }

        public void Animate(GiftView.GiftTarget from)
        {
            // Any other GiftTarget value sets no trigger.
            switch (from)
            {
                case GiftView.GiftTarget.Self:
                    animator.SetTrigger(FromPlayer);
                    break;
                case GiftView.GiftTarget.Opponent:
                    animator.SetTrigger(FromOpponent);
                    break;
            }
        }
    }
}
