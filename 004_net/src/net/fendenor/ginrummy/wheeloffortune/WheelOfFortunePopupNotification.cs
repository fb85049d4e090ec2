/*
 * Shows one quest in a popup and animates it between a main view and an info view. SetQuest fills
 * the icon, the description and the info text. OnEnable resets the popup to the main view, and it
 * shows the info button only if the info text is non-empty. InfoButtonPressed slides the main
 * components out to the left and the info text in from the right, and CloseInfoButtonPressed
 * slides them back. Close hides the content and squashes the popup before it invokes the caller's
 * callback.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
    public class WheelOfFortunePopupNotification : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private TextMeshProUGUI infoText;
        [SerializeField] private RectTransform components;
        [SerializeField] private GameObject shining;
        [SerializeField] private Button infoButton;
        [SerializeField] private Button closeInfoButton;

        /// <summary>
        /// Created once and reused by LateAutoSizeDisable, so no new WaitForSeconds is allocated on
        /// each call.
        /// </summary>
        private readonly WaitForSeconds halfSec = new WaitForSeconds(0.5F);

        private void OnEnable()
        {
            infoButton.gameObject.SetActive(!String.IsNullOrEmpty(infoText.text));
            closeInfoButton.gameObject.SetActive(false);
            shining.SetActive(false);
            infoText.gameObject.SetActive(false);

            components.gameObject.SetActive(true);
            // Moving X back to 0 undoes the -width offset that InfoButtonPressed leaves on the
            // components.
            components.anchoredPosition = new Vector2(0, components.anchoredPosition.y);
        }

        public void SetQuest(string message, Sprite sprite, string info)
        {
            // Restores the full scale, because Close leaves the popup scaled to (0, 0.3, 1).
            transform.localScale = GinRummyConstants.VECTOR_ONE;
            description.gameObject.SetActive(true);
            description.text = string.Format("Try completing <size=38>\"{0}\"</size>", message);

            if (sprite == null)
            {
                icon.gameObject.SetActive(false);
            }
            else
            {
                icon.gameObject.SetActive(true);
                icon.sprite = sprite;
            }

            // A null info hides the button and clears the text. An empty string still shows the
            // button here, but a later OnEnable hides it because the text is empty.
            if (info == null)
            {
                infoButton.gameObject.SetActive(false);
                infoText.text = string.Empty;
            }
            else
            {
                infoButton.gameObject.SetActive(true);
                infoText.text = info;
            }
        }

        public void Close(Action completion)
        {
            description.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);

            // The popup shrinks to zero width and 0.3 height over 0.2 seconds. The completion
            // callback runs only after that tween ends, so it must be non-null.
            transform.DOScale(new Vector3(0, 0.3F, 1), 0.2F).OnComplete(() =>
            {
                completion();
            });
        }

        public void InfoButtonPressed()
        {
            infoButton.gameObject.SetActive(false);
            // The popup's own width is the off-screen offset: the info text and the shine start at
            // +width, and the components leave to -width.
            var width = gameObject.GetComponent<RectTransform>().rect.size.x;
            infoText.gameObject.SetActive(true);
            infoText.rectTransform.anchoredPosition = new Vector2(width, infoText.rectTransform.anchoredPosition.y);
            infoText.enableAutoSizing = true;
            shining.SetActive(true);
            var shiningRt = shining.GetComponent<RectTransform>();
            shiningRt.anchoredPosition = new Vector2(width, shiningRt.anchoredPosition.y);

            // The steps play one after another, 1.2 seconds in all. For a width of 600, the
            // components go to -600, the info text goes from 600 to 0, and the shine sweeps from
            // 600 to -300.
            var seq = DOTween.Sequence();
            seq.Append(components.DOAnchorPosX(-width, 0.3F).SetEase(Ease.InBack));
            seq.Append(infoText.rectTransform.DOAnchorPosX(0, 0.3F).SetEase(Ease.OutBack));
            seq.Append(shiningRt.DOAnchorPosX(-width / 2, 0.6F));
            seq.OnComplete(() =>
            {
                closeInfoButton.gameObject.SetActive(true);
                components.gameObject.SetActive(false);
                shining.SetActive(false);
                // Unity cannot start a coroutine on an inactive object, so auto sizing stays on if
                // the popup was hidden during the slide.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(LateAutoSizeDisable());
                }
            });
        }

        public void CloseInfoButtonPressed()
        {
            closeInfoButton.gameObject.SetActive(false);
            var width = gameObject.GetComponent<RectTransform>().rect.size.x;

            components.gameObject.SetActive(true);
            // The components were deactivated at -width, so they restart from there and slide back
            // to 0.
            components.anchoredPosition = new Vector2(-width, components.anchoredPosition.y);

            var seq = DOTween.Sequence();
            seq.Append(infoText.rectTransform.DOAnchorPosX(width, 0.3F).SetEase(Ease.InBack));
            seq.Append(components.DOAnchorPosX(0, 0.3F).SetEase(Ease.OutBack));
            seq.OnComplete(() =>
            {
                infoButton.gameObject.SetActive(true);
                infoText.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Switches off the auto sizing that InfoButtonPressed turned on, half a second after the
        /// slide ends, so the text keeps the size that was picked.
        /// </summary>
        private IEnumerator LateAutoSizeDisable()
        {
            yield return halfSec;
            infoText.enableAutoSizing = false;
        }
    }
}
