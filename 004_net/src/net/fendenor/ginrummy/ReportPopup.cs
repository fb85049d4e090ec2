/*
 * A report popup holding a category Dropdown and a message field. The cancel and send buttons
 * start at zero scale and pop open one after the other once the base opening animation has begun.
 * Closing reverses them, send first, before the base closing animation runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using strange.extensions.signal.impl;
using net.fendenor.gaminglib.http;

namespace net.fendenor.ginrummy {

    public class ReportPopup : Popup
    {
        public Dropdown dropdown;
        public InputField messageField;
        public Button cancelButton;
        public Button sendButton;
        
        protected override void Awake()
        {
            base.Awake();
            cancelButton.transform.localScale = Vector3.zero;
            sendButton.transform.localScale = Vector3.zero;
        }

        protected override IEnumerator ActivateAnimation()
        {
            // Not awaited, so the button animations run alongside the base opening.
            StartCoroutine(base.ActivateAnimation());

            // Only the cancel button waits componentDelayTime; the send button starts as soon as
            // cancel finishes.
            yield return StartCoroutine(OpeningAnimation(cancelButton.gameObject, componentOpeningTime, componentDelayTime, 1f));
            yield return StartCoroutine(OpeningAnimation(sendButton.gameObject, componentOpeningTime, 0f, 1f));
        }

        protected override IEnumerator DeactivateAnimation()
        {
            yield return StartCoroutine(ClosingAnimation(sendButton.gameObject, componentClosingTime, 0f, 1f));
            yield return StartCoroutine(ClosingAnimation(cancelButton.gameObject, componentClosingTime, 0f, 1f));

            yield return StartCoroutine(base.DeactivateAnimation());
        }

        public void CancelButtonPressed()
        {
            Dismiss();
        }

        public void SendButtonPressed()
        {
        }
    }
}
