/*
 * Shows a user's flag sprite on an Image and animates it in or out when the flag display setting
 * changes. Show stores the user, loads a SpriteDatabase named "Flags" from Resources on first need
 * into a static field shared by all instances, and looks up the sprite by the user's Flag value.
 * Both subscribed signals lead into OnFlagDisplayChanged. It acts only for the user last passed to
 * Show, and only when the request differs from whether the image is enabled. Showing scales up
 * from zero with an overshoot; hiding shrinks the flag, then deactivates the object and disables
 * the image.
 */
using System;
using DG.Tweening;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    [RequireComponent(typeof(Image))]
    public class Flag : View
    {
        /// <summary>
        /// Loaded once and shared by every Flag instance.
        /// </summary>
        private static SpriteDatabase _flags;

        private Image flagImage;
        /// <summary>
        /// Captured in Start; the show tween scales back to it.
        /// </summary>
        private Vector3 initialScale;

        private User flagUser;

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public ChangeFlagDisplaySignal ChangeFlagDisplaySignal { get; set; }

        [Inject]
        public UserInfoChangeSignal UserInfoChangeSignal { get; set; }

        protected override void Start()
        {
            base.Start();
            initialScale = transform.localScale;
            ChangeFlagDisplaySignal.AddListener(OnFlagDisplayChanged);
            UserInfoChangeSignal.AddListener(OnUserInfoChanged);
        }

        private void OnUserInfoChanged(UserInfoChangeResponse response, bool ignored)
        {
            long uid = response.user.uid;
            // A missing accessories object is treated as a request to hide.
            bool shouldShowFlag = response.user.accessories != null && response.user.accessories.showFlag;
            OnFlagDisplayChanged(uid, shouldShowFlag);
        }

        private void OnFlagDisplayChanged(long uid, bool shouldShowFlag)
        {
            // Nothing happens until Show has assigned a user.
            if (flagUser == null) return;

            if (flagUser.uid != uid) return;

            // The image's enabled flag stands for the current shown or hidden state, so a repeated
            // request does nothing.
            var bothShowOrHide = shouldShowFlag && flagImage.enabled || !shouldShowFlag && !flagImage.enabled;

            if (bothShowOrHide)
                return;

            // Finishes any scale tween still running, so the new one starts from its end values.
            transform.DOComplete();

            if (shouldShowFlag)
            {
                transform.localScale = GinRummyConstants.VECTOR_ZERO;

                // Marks the flag as shown on the user before Show, which hides and returns when
                // IsFlagEnabled is false.
                flagUser.ChangeFlagDisplay(true);
                Show(flagUser);
                
                gameObject.SetActive (true);
                transform.DOScale(initialScale, 0.25f).SetEase(Ease.OutBack);
            }
            else
            {
                // The object is deactivated only after the 0.15 s shrink completes.
                transform.DOScale(0, 0.15f).SetEase(Ease.InBack).OnComplete (() =>{
                    gameObject.SetActive (false);
                    Hide ();
                });
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            if (ChangeFlagDisplaySignal != null)
            {
                ChangeFlagDisplaySignal.RemoveListener(OnFlagDisplayChanged);
            }

            if (UserInfoChangeSignal != null)
            {
                UserInfoChangeSignal.RemoveListener(OnUserInfoChanged);
            }
        }

        public void Show(User user)
        {
            flagUser = user;
            if (flagUser == null || !flagUser.IsFlagEnabled)
            {
                Hide();
                return;
            }

            if (flagImage == null)
            {
                flagImage = GetComponent<Image>();
            }

            // Kept disabled until a sprite is found; if the lookup returns null, the image stays
            // hidden.
            flagImage.enabled = false;

            if (!LoadDictionary())
            {
                return;
            }

            Sprite flagImageSprite = _flags.GetSprite(user.Flag);

            if (flagImageSprite == null)
            {
                return;
            }

            flagImage.enabled = true;
            flagImage.sprite = flagImageSprite;
            // SetNativeSize matches the sprite's pixel size; turning raycastTarget off lets clicks
            // pass through the flag.
            flagImage.SetNativeSize();
            flagImage.raycastTarget = false;
        }

        public void Hide()
        {
            if (flagImage == null)
            {
                flagImage = GetComponent<Image>();
            }
            flagImage.enabled = false;
        }

        private bool LoadDictionary()
        {
            if (_flags != null)
            {
                return true;
            }

            if (PeakLogger != null)
            {
                PeakLogger.I("Loading flag dictionary...");
            }

            _flags = Resources.Load<SpriteDatabase>("Flags");

            if (_flags != null)
            {
                return true;
            }

            if (PeakLogger != null)
            {
                PeakLogger.I("Could not find flag dictionary.");
            }

            // _flags stays null, so the next Show tries the load again.
            return false;
        }
    }
}
