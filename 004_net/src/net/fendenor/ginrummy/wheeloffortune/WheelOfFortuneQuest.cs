/*
 * Drives a single quest row, which can sit on the wheel or on a panel. It uses the same slide
 * between the main components and the info text as the popup. A RectMask2D clips both views while
 * a slide runs and is turned off once a slide settles. ShiningAnimation sweeps the shine across
 * the row for WheelOfFortuneQuests and then puts it back. When onWheel is set, OnEnable does no
 * reset.
 */
using System.Collections;
using net.fendenor.ginrummy.util;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortuneQuest : MonoBehaviour
    {
        public Image icon;
        public TextMeshProUGUI description;
        public TextMeshProUGUI progress;
        public GameObject completeMask;
        public TextMeshProUGUI infoText;
        public Button infoButton;
        [SerializeField] private RectTransform components;
        [SerializeField] private GameObject shining;
        [SerializeField] private Button closeInfoButton;
        [SerializeField] private RectMask2D slideMask;
        /// <summary>
        /// When this is true, OnEnable leaves every child's active state and position as they are.
        /// </summary>
        [SerializeField] private bool onWheel;

        private readonly WaitForSeconds halfSec = new WaitForSeconds(0.5F);

        private void OnEnable()
        {
            // info text and info button should be handled from wheel.
            if (onWheel)
            {
                return;
            }
            
            infoButton.gameObject.SetActive(!string.IsNullOrEmpty(infoText.text));
            closeInfoButton.gameObject.SetActive(false);
            shining.SetActive(false);
            infoText.gameObject.SetActive(false);

            components.gameObject.SetActive(true);
            components.anchoredPosition = new Vector2(0, components.anchoredPosition.y);
            // The mask stays on in the reset state. It is only turned off when a slide sequence
            // completes.
            slideMask.enabled = true;
        }

        /// <summary>
        /// The shine moves past its own width plus xDistance, then snaps back to where it started.
        /// For example, with x = 10, width = 40, xDistance = 200 and toLeft set, the target is 10 -
        /// 40 - 200 = -230. This method does not activate the shine itself.
        /// </summary>
        public IEnumerator ShiningAnimation(float xDistance, bool toLeft, float duration)
        {
            var shiningRt = shining.GetComponent<RectTransform>();
            var initialXPos = shiningRt.anchoredPosition.x;
            var initialYPos = shiningRt.anchoredPosition.y;
            var width = shiningRt.sizeDelta.x;
            var target = new Vector2(initialXPos + (toLeft ? -width - xDistance : width + xDistance), initialYPos);
            // The coroutine waits for the move to finish before it restores the start position, so
            // repeated runs begin from the same X.
            yield return StartCoroutine(ViewUtil.MoveCoroutine(shiningRt, target, duration, null));
            shiningRt.anchoredPosition = new Vector2(initialXPos, initialYPos);
        }

        public void InfoButtonPressed()
        {
            infoButton.gameObject.SetActive(false);
            // The mask turns on before anything moves, so the components and the info text are
            // clipped while they cross the row's edges.
            slideMask.enabled = true;
            var width = gameObject.GetComponent<RectTransform>().rect.size.x;
            infoText.gameObject.SetActive(true);
            infoText.rectTransform.anchoredPosition = new Vector2(width, infoText.rectTransform.anchoredPosition.y);
            infoText.enableAutoSizing = true;
            shining.SetActive(true);
            var shiningRt = shining.GetComponent<RectTransform>();
            shiningRt.anchoredPosition = new Vector2(width, shiningRt.anchoredPosition.y);

            var seq = DOTween.Sequence();
            seq.Append(components.DOAnchorPosX(-width, 0.3F).SetEase(Ease.InBack));
            seq.Append(infoText.rectTransform.DOAnchorPosX(0, 0.3F).SetEase(Ease.OutBack));
            // After the components leave and the info text arrives, the shine sweeps from +width
            // to -width/2 over 0.6 seconds.
            seq.Append(shiningRt.DOAnchorPosX(-width / 2, 0.6F));
            seq.OnComplete(() =>
            {
                closeInfoButton.gameObject.SetActive(true);
                components.gameObject.SetActive(false);
                shining.SetActive(false);
                // Once the info view settles, the mask is turned off, so the info text is no
                // longer clipped.
                slideMask.enabled = false;
                if (gameObject.activeInHierarchy)
                {
                    // Unity cannot start a coroutine on an inactive object. If the row was hidden
                    // during the slide, auto sizing stays on.
                    StartCoroutine(LateAutoSizeDisable());
                }
            });
        }

        public void CloseInfoButtonPressed()
        {
            closeInfoButton.gameObject.SetActive(false);
            slideMask.enabled = true;
            var width = gameObject.GetComponent<RectTransform>().rect.size.x;

            components.gameObject.SetActive(true);
            // The components were deactivated at -width, so they slide back from there to 0 while
            // the info text leaves to +width.
            components.anchoredPosition = new Vector2(-width, components.anchoredPosition.y);

            var seq = DOTween.Sequence();
            seq.Append(infoText.rectTransform.DOAnchorPosX(width, 0.3F).SetEase(Ease.InBack));
            seq.Append(components.DOAnchorPosX(0, 0.3F).SetEase(Ease.OutBack));
            seq.OnComplete(() =>
            {
                infoButton.gameObject.SetActive(true);
                infoText.gameObject.SetActive(false);
                slideMask.enabled = false;
            });
        }

        /// <summary>
        /// Turns off auto sizing half a second after the info view settles, leaving the font size
        /// that auto sizing chose.
        /// </summary>
        private IEnumerator LateAutoSizeDisable()
        {
            yield return halfSec;
            infoText.enableAutoSizing = false;
        }
    }
}
