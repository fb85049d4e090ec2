/*
 * Abstract base for inbox list cells. The owning tab sets the button and profile-picture delegates
 * and then calls Initialize with the cell's data. A press is forwarded to buttonPressed. SlideOut
 * moves the slide group left by the parent's full width, waits three seconds and then runs an
 * optional callback. Reset is an empty hook that the tab calls when a cell becomes inactive.
 */
using net.fendenor.ginrummy.util;
using System.Collections;
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    public abstract class InboxBaseItem<T> : EnhancedScrollerCellView {
        public delegate void ButtonPressedDelegate(InboxBaseItem<T> cellview);

        [SerializeField]
        protected RectTransform slideGroup;

        public ButtonPressedDelegate buttonPressed;

        public PictureUtil.RequestDelegate requestProfilePicture;
        public PictureUtil.ResetDelegate resetProfilePicture;

        private IEnumerator slide;

        public abstract void Initialize(T data);


        public virtual void OnButtonPressed() {
            // A cell with no delegate assigned ignores presses.
            if (buttonPressed != null) {
                buttonPressed(this);
            }
        }

        public virtual void SlideOut(Action callback=null) {
            // A new slide stops the running one, so two coroutines never move the group at once.
            if (slide != null) {
                StopCoroutine(slide);
            }
            slide = SlideOutCoroutine(callback);
            StartCoroutine(slide);
        }

        public virtual IEnumerator SlideOutCoroutine(Action callback=null) {
            // Negative parent width, so at t = 1 the group sits one full width left of its start.
            float destination = -transform.parent.GetComponent<RectTransform>().rect.width;

            PeakCoroutine slide = new PeakCoroutine((t) => {
                Vector2 vec = slideGroup.anchoredPosition;
                vec.x = Mathf.Lerp(0, destination, t);
                slideGroup.anchoredPosition = vec;
            });
            yield return ViewUtil.BaseCoroutine(slide, 1f, AnimationCurve.EaseInOut(0, 0, 1, 1));
            // The callback runs only after this extra three-second wait.
            yield return new WaitForSeconds(3.0f);

            if (callback != null) {
                callback();
            }
            slide = null;
        }

        /// <summary>
        /// Puts the group back at x = 0 for a recycled cell; y is left as it is.
        /// </summary>
        protected void ResetSlideGroupPosition() {
            Vector2 vec = slideGroup.anchoredPosition;
            vec.x = 0;
            slideGroup.anchoredPosition = vec;
        }

        public virtual void Reset() { }
    }
}
