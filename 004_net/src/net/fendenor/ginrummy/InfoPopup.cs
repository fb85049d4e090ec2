/*
 * Single-button popup with a header and message. Its button can show plain text or countdown text,
 * be swapped for a progress bar, or be joined by a data-request button. The base countdown is
 * forwarded to an optional countdownAction and, while the bar is visible, drives the bar's fill.
 * OnDismiss resets the bar, button, countdown delegate and data-request button, so the next
 * showing starts from the default layout.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class InfoPopup : Popup
	{
		public TextMeshProUGUI infoText;
		public TextMeshProUGUI headerText;

		public Button defaultButton;
		[SerializeField] TextMeshProUGUI buttonText;
        [SerializeField] TextMeshProUGUI buttonCountdownText;
        [SerializeField] TextMeshProUGUI buttonCountdownInfoText;
        [SerializeField] GameObject progressBar;
        [SerializeField] Image progressBarImage;
        [SerializeField] DataRequestButton dataRequestButton;

        public Action defaultAction;
        public Action<float> countdownAction;

        protected override void Awake()
        {
            base.Awake();
            // Zero scale lets ActivateAnimation grow the button open.
            defaultButton.transform.localScale = Vector3.zero;
        }

        protected override IEnumerator ActivateAnimation()
        {
            StartCoroutine(base.ActivateAnimation());
            yield return StartCoroutine(OpeningAnimation(defaultButton.gameObject, componentOpeningTime, componentDelayTime, 1f));
        }

        protected override IEnumerator DeactivateAnimation()
        {
            yield return StartCoroutine(ClosingAnimation(defaultButton.gameObject, componentClosingTime, 0f, 1f));
            yield return StartCoroutine(base.DeactivateAnimation());
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();

            DisableProgressBar();
            defaultButton.interactable = true;
            countdownAction = null;
            HideDataRequest();
        }

        protected override void OnCountdown(float remainingTime)
        {
            if (countdownAction != null)
            {
                countdownAction.Invoke(remainingTime);
            }

            if (HasProgressBar())
            {
                // Fill is the elapsed fraction of timeout, clamped to 0–1; for example, a timeout
                // of 10 with 2.5 remaining gives 0.75.
                progressBarImage.transform.localScale = new Vector3(Mathf.Clamp01(1f - remainingTime / timeout), 1f, 1f);
            }
        }

        public override void HandleBackButton()
        {
            // The back button is ignored while the progress bar is shown, because the button is
            // hidden then.
            if (!HasProgressBar())
            {
                DefaultButtonPressed();
            }
        }

		public void DefaultButtonPressed()
        {
            if (defaultAction != null)
            {
                defaultAction.Invoke();
            }

            // Cleared after running so a later dismissal cannot invoke it a second time.
            defaultAction = null;
            Dismiss();
        }

	    public void SetButtonText(string text)
	    {
	        buttonText.text = text;
            // The main text and the countdown texts exclude each other: setting one side clears
            // the other.
            buttonCountdownInfoText.text = string.Empty;
            buttonCountdownText.text = string.Empty;
	    }

        public void SetButtonCountdownInfoText(string text)
        {
            buttonCountdownInfoText.text = text;
            buttonText.text = string.Empty;
        }

        public void SetButtonCountdownText(string text)
        {
            buttonCountdownText.text = text;
            buttonText.text = string.Empty;
        }

        public void EnableProgressBar()
        {
            // The bar and the button swap places; DisableProgressBar restores the button.
            progressBar.SetActive(true);
            defaultButton.gameObject.SetActive(false);
        }

        public void DisableProgressBar()
        {
            progressBar.SetActive(false);
            defaultButton.gameObject.SetActive(true);
        }

        public override bool HasProgressBar()
        {
            // activeInHierarchy is false whenever the popup itself is inactive, even if the bar
            // object is enabled.
            return progressBar.activeInHierarchy;
        }

        public void ShowDataRequest()
        {
            // The data-request button is optional; showing and hiding do nothing without it.
            if (dataRequestButton != null)
            {
                dataRequestButton.gameObject.SetActive(true);
            }
        }

        public void HideDataRequest()
        {
            if (dataRequestButton != null)
            {
                dataRequestButton.gameObject.SetActive(false);
            }
        }

        public void OnDataRequestButtonPressed()
        {
            // Dismiss runs before the button's own handler.
            Dismiss();
            dataRequestButton.OnPressed();
        }
    }
}
