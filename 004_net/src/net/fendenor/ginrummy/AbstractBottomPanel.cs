/*
 * Base for bottom panels that slide up from below their resting spot. Awake hides the canvas. Show
 * enables it, turns the friend-invite object off for guest users and animates the rect from
 * -height up to 0. Hide either slides the panel back down and then disables the canvas, or
 * disables it at once. Both slides build a per-step callback and hand it to
 * ViewUtil.BaseCoroutine, which supplies the value t.
 */
using System.Collections;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class AbstractBottomPanel : View
    {
        [Inject]
        public FacebookHelper facebookHelper { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        public Canvas canvas;
        [SerializeField] private GameObject friendInvite;

        protected override void Awake()
        {
            base.Awake();
            canvas.enabled = false;
        }

        /// <summary>
        /// Subclasses and callers treat the canvas state as the panel's visible flag.
        /// </summary>
        public bool IsCanvasEnabled()
        {
            return canvas.enabled;
        }

        public void Show()
        {
            canvas.enabled = true;
            if (friendInvite != null)
            {
                friendInvite.SetActive(!userModel.user.IsGuest);
            }
            StartCoroutine(OpenCoroutine());
        }

        public void Hide(bool animate = true)
        {
            if (animate)
            {
                StartCoroutine(CloseCoroutine());
                return;
            }

            canvas.enabled = false;
        }

        private IEnumerator OpenCoroutine()
        {
            var rectTransform = gameObject.GetComponent<RectTransform>();
            var xPosition = rectTransform.anchoredPosition.x;
            var height = rectTransform.rect.size.y;

            PeakCoroutine slide = t =>
            {
                // With height 400, t = 0.5 gives y = -200; y is clamped at 0 so a t above 1 cannot
                // push the panel above its resting position.
                var positionVector = new Vector2(xPosition, (-height) + t * height);
                if (positionVector.y > 0)
                {
                    positionVector.y = 0;
                }

                rectTransform.anchoredPosition = positionVector;
            };

            yield return ViewUtil.BaseCoroutine(slide);
        }

        private IEnumerator CloseCoroutine()
        {
            var rectTransform = gameObject.GetComponent<RectTransform>();
            var xPosition = rectTransform.anchoredPosition.x;
            var height = rectTransform.rect.size.y;

            PeakCoroutine slide = t =>
            {
                // Mirrors the open slide downward: t = 0.5 with height 400 gives y = -200.
                rectTransform.anchoredPosition = new Vector2(xPosition, (-t) * height);
            };

            yield return ViewUtil.BaseCoroutine(slide);
            // After the slide the panel is pinned fully below and the canvas turned off, so the
            // final state does not depend on the last t.
            rectTransform.anchoredPosition = new Vector2(xPosition, (-height));
            canvas.enabled = false;
        }

        public bool HandleBackButtonPress()
        {
            // Returns false while hidden so the back press can be handled elsewhere; true means
            // this panel consumed it by starting the animated close.
            if (!canvas.enabled)
            {
                return false;
            }

            Hide();
            return true;
        }

        public void InviteButtonPressed()
        {
            facebookHelper.SendInviteRequest();
        }
    }
}
