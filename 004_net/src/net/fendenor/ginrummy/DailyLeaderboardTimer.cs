/*
 * Counts a remaining-seconds value down once per second and writes it as HH:MM:SS into timerText.
 * While disabled it keeps remainingSeconds and the disable time. On re-enable it restarts with the
 * elapsed time subtracted.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class DailyLeaderboardTimer : MonoBehaviour
    {
        public TextMeshProUGUI timerText;

        private IEnumerator updateTimerTextCoroutine;
        private long        remainingSeconds;
        private float       disableTime;

        public void OnEnable()
        {
            if (remainingSeconds > 0)
            {
                // For example, with 100 s left and 30.6 s spent disabled, the cast gives 30 and
                // the count restarts at 70.
                float timeFromDisable = Time.time - disableTime;
                StartCountDown(remainingSeconds - (long)timeFromDisable);
            }
        }

        public void OnDisable()
        {
            StopCountDown();
            disableTime = Time.time;
        }

        public void StartCountDown(long remainingSeconds)
        {
            // A value of zero or less leaves remainingSeconds and any running coroutine as they
            // are.
            if (remainingSeconds <= 0)
            {
                return;
            }

            this.remainingSeconds = remainingSeconds;

            // The previous coroutine is stopped first so that only one loop decrements
            // remainingSeconds.
            if (updateTimerTextCoroutine != null)
            {
                StopCoroutine(updateTimerTextCoroutine);
            }
            updateTimerTextCoroutine = UpdateTimerText();
            StartCoroutine(updateTimerTextCoroutine);
        }

        public void StopCountDown()
        {
            if (updateTimerTextCoroutine != null)
            {
                StopCoroutine(updateTimerTextCoroutine);
            }
        }

        private IEnumerator UpdateTimerText()
        {
            // The loop has no exit of its own. Only StopCountDown, called directly or from
            // OnDisable, ends it.
            while (true)
            {
                timerText.text = FormatSeconds(remainingSeconds);
                yield return new WaitForSeconds(1);
                remainingSeconds--;
            }
        }

        private string FormatSeconds(long seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            // Only the hours, minutes and seconds parts are shown. For example, 3725 becomes
            // 01:02:05.
            return string.Format ("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);
        }
    }
}
