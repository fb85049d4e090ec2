/*
 * Drives the speech input bar: a status text, a listening animation, a send button and a radial
 * countdown fill. One text field carries the status, recognised speech and info messages alike, so
 * GetText returns whatever was written last. The countdown coroutine is kept in a field so
 * StartCountDown and StopAnimate can stop a running one.
 */
using System.Collections;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class SpeechChatBar : View
    {
        [SerializeField] private TextMeshProUGUI speechChatText;
        [SerializeField] private Animator speechActiveAnimation;
        [SerializeField] private Button sendButton;
        [SerializeField] private Image countDownTimer;

        private IEnumerator countDownCoroutine;

        public void Show()
        {
            speechChatText.text = "GETTING READY!";
            speechActiveAnimation.enabled = false;
            // Sending stays off until ActivateSend is called.
            sendButton.interactable = false;
        }

        public void StopAnimate()
        {
            speechActiveAnimation.enabled = false;

            if (countDownCoroutine != null)
            {
                StopCoroutine(countDownCoroutine);
            }
        }

        public void ActivateSend()
        {
            sendButton.interactable = true;
        }

        public void StartAnimate()
        {
            speechActiveAnimation.enabled = true;
        }

        public void StartCountDown(int speechTimeoutSeconds)
        {
            countDownTimer.fillAmount = 1;

            // Stops a running countdown first so two coroutines never drain the same fill.
            if (countDownCoroutine != null)
            {
                StopCoroutine(countDownCoroutine);
            }
            
            countDownCoroutine = SpeechCountDown(speechTimeoutSeconds);
            StartCoroutine(countDownCoroutine);
        }

        private IEnumerator SpeechCountDown(int speechTimeoutSeconds)
        {
            var elapsedTime = 0f;
            while (elapsedTime < speechTimeoutSeconds)
            {
                elapsedTime += Time.deltaTime;
                // With a 10 s timeout, 2.5 s elapsed gives t = 0.25 and a fill of 0.75; Mathf.Lerp
                // clamps t, so the last frame lands on 0.
                var t = elapsedTime / speechTimeoutSeconds;

                countDownTimer.fillAmount = Mathf.Lerp(1, 0, t);
                yield return null;
            }
        }

        public void SetText(string text)
        {
            speechChatText.text = text;
        }

        public void SetInfoText(string text)
        {
            speechChatText.text = text;
        }

        public string GetText()
        {
            return speechChatText.text;
        }
    }
}
