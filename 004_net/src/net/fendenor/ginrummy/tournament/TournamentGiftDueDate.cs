/*
 * Shows how long until a tournament gift is due, and counts down once a second when less than a
 * day is left. Times over a day appear as whole days, capped at "99+ Days"; shorter times appear
 * as hh:mm:ss and switch to the expired color at zero. The coroutine field prevents two countdowns
 * from running at once, OnDisable resets it, and OnApplicationPause subtracts the time the app
 * spent paused.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentGiftDueDate : MonoBehaviour
    {
        [SerializeField]
        private TextMeshPro remainingTimeText;

        private TimeSpan remainingTime;

        private IEnumerator countdown;

        private float pauseTime;

        private readonly Color defaultColor = new Color(1f, 0.8f, 0f, 1f);
        private readonly Color expiredColor = new Color(1f, 0.318f, 0.309f, 1f);
        
        public void SetRemainingTime(TimeSpan remaining)
        {
            remainingTime = remaining;
            UpdateTextMesh();
        }

        private void UpdateTextMesh()
        {
            remainingTimeText.color = defaultColor;
            
            // Example: 1.5 days shows "1 Day", 2.5 days shows "2 Days", and 100 days shows "99+
            // Days"; exactly one day or less uses the clock format.
            if (remainingTime.TotalDays > 99)
            {
                remainingTimeText.text = "99+ Days";
            }
            else if (remainingTime.TotalDays > 1)
            {
                var addition = remainingTime.TotalDays > 2 ? "s" : string.Empty;
                remainingTimeText.text = $"{remainingTime.Days} Day{addition}";
            }
            else
            {
                // Anything at or below one second, including negatives after a pause, is clamped
                // to zero and shown as 00:00:00 in the expired color.
                if (remainingTime.TotalSeconds <= 1)
                {
                    remainingTime = TimeSpan.Zero;
                    remainingTimeText.color = expiredColor;
                }
                remainingTimeText.text = $"{remainingTime.Hours:00}:{remainingTime.Minutes:00}:{remainingTime.Seconds:00}";
            }
        }

        public void StartCountdown() {
            if (gameObject.activeInHierarchy == false) return;
            // Only the clock format counts down; day displays stay static until SetRemainingTime
            // is called again.
            if (remainingTime.TotalDays > 1) return;
            if (countdown != null) return;
            countdown = Countdown();
            StartCoroutine(countdown);
        }
        
        private void OnDisable()
        {
            // Unity stops coroutines on deactivation, so the next StartCountdown may begin again.
            countdown = null;
        }

        private void OnApplicationPause(bool isPaused) {
            if (isPaused)
            {
                pauseTime = Time.realtimeSinceStartup;
            }
            else
            {
                // Only whole seconds are subtracted; the fraction of a second is dropped.
                var timePassed = new TimeSpan(0, 0, (int) (Time.realtimeSinceStartup - pauseTime));
                remainingTime = remainingTime.Subtract(timePassed);
            }
        }

        private IEnumerator Countdown()
        {
            var updateInterval = 1;
            var waitForNextUpdate = new WaitForSeconds(updateInterval);
            var timePassed = new TimeSpan(0, 0, updateInterval);
            
            // Each tick subtracts one second through SetRemainingTime, which clamps at one second
            // or less, so the loop ends once zero is reached; a destroyed text also ends it.
            while (remainingTime.TotalSeconds > 0 && remainingTimeText != null)
            {
                yield return waitForNextUpdate;
                SetRemainingTime(remainingTime.Subtract(timePassed));
            }
            countdown = null;
        }
    }
}
