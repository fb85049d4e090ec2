/*
 * Shows a campaign result banner that slides down from its resting position, stays ten seconds,
 * slides back up and then destroys its own GameObject. ShowAndDestroy picks the message and, on
 * success, which follow-up button is visible, then starts the Show sequence. The button handlers
 * and Close each run Hide, which ends in Destroy. Both slide coroutines move the RectTransform by
 * its own height over half a second on an ease-in-out curve, starting from wherever the panel is
 * when they begin.
 */
using System.Collections;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using UnityEngine;
using strange.extensions.mediation.impl;
using TMPro;

namespace net.fendenor.ginrummy
{
    public class CampaignNotificationView : View
    {
        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private GameObject needMore;
        [SerializeField]
        private GameObject spreadCoins;

        /// <summary>
        /// Ease-in-out from 0 to 1, shared by both slides to shape the 0.5 second move.
        /// </summary>
        private AnimationCurve interpolation = AnimationCurve.EaseInOut(0, 0, 1, 1);

        public enum ResultType
        {
            SUCCESS = 1,
            EXPIRED = 2,
            QUOTA_FULL = 3,
            SAME_LINK = 4,
            OWN_LINK = 5,
        }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
        public StartFacebookLoginSignal facebookLoginSignal { get; set; }

        [Inject]
        public SpreadFreeCoinsSignal spreadFreeCoinsSignal { get; set; }

        public void ShowAndDestroy(ResultType result, long chips, bool isGuest)
        {
            // Only SUCCESS gets the share message and button setup; every other result, including
            // values outside the enum, shows the "too late" text and leaves both buttons as they
            // were.
            if (result == ResultType.SUCCESS)
            {
                this.text.text = string.Format("CONGRATULATIONS!\nYOU JUST GRABBED {0} COINS.\nWANNA SHARE FREE COINS WITH YOUR FRIENDS?", chips);
                SetButtons(isGuest);
            }
            else
            {
                this.text.text = string.Format("SORRY... YOU WERE TOO LATE TO GRAB {0} COINS.", chips);
            }
            var show = Show();
            StartCoroutine(show);
        }

        private void SetButtons(bool isGuest)
        {
            // Exactly one of the two buttons ends up active: guests see needMore, logged-in
            // players see spreadCoins.
            if (isGuest)
            {
                needMore.SetActive(true);
                spreadCoins.SetActive(false);
            }
            else
            {
                needMore.SetActive(false);
                spreadCoins.SetActive(true);
            }
        }

        public void ConnectNow()
        {
            loadingWidgetController.ShowLoadingWidget(90, 0);
            facebookLoginSignal.Dispatch(LoginType.FACEBOOK);
            StartCoroutine(Hide());
        }

        public void SpreadFreeCoins()
        {
            spreadFreeCoinsSignal.Dispatch();
            StartCoroutine(Hide());
        }

        public void Close()
        {
            // Stops the pending show sequence first, so its ten-second timer cannot start a second
            // Hide and Destroy after this one.
            StopAllCoroutines();
            StartCoroutine(Hide());
        }

        /// <summary>
        /// Each stage is awaited with yield return StartCoroutine, so it finishes before the next
        /// begins: slide in, wait 10 seconds, slide out and destroy.
        /// </summary>
        private IEnumerator Show()
        {
            yield return StartCoroutine(ShowCoroutine());
            yield return new WaitForSeconds(10);
            yield return StartCoroutine(Hide());
        }

        private IEnumerator Hide()
        {
            yield return StartCoroutine(HideCoroutine());
            Destroy(gameObject);
        }

        IEnumerator ShowCoroutine()
        {
            var rect = GetComponent<RectTransform>();
            var deltaY = rect.sizeDelta.y;
            // Moves down by the panel's height: with height 200 at anchored y 0, the panel travels
            // to y -200.
            var target = rect.anchoredPosition - new Vector2(0, deltaY);
            var origin = rect.anchoredPosition;

            var show = new PeakCoroutine((t) =>
            {
                rect.anchoredPosition = Vector2.Lerp(origin, target, t);
            });

            yield return ViewUtil.BaseCoroutine(show, 0.5f, interpolation);
        }

        IEnumerator HideCoroutine()
        {
            var rect = GetComponent<RectTransform>();
            var deltaY = rect.sizeDelta.y;
            // Moves up by the height from the current position, so after a completed show at y
            // -200 it returns to y 0.
            var target = rect.anchoredPosition + new Vector2(0, deltaY);
            var origin = rect.anchoredPosition;

            var hide = new PeakCoroutine((t) =>
            {
                rect.anchoredPosition = Vector2.Lerp(origin, target, t);
            });

            yield return ViewUtil.BaseCoroutine(hide, 0.5f, interpolation);
        }
    }
}
