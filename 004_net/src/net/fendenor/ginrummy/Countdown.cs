/*
 * Drives a text label that counts a TimeSpan down once per second with Timing coroutines.
 * SetRemainingTime stores a value and redraws it. StartCountdown replaces any running countdown;
 * the coroutine then subtracts one second per tick, reports through onUpdate and calls onComplete
 * once when the time reaches zero. Time spent with the app paused is measured and subtracted on
 * resume. Spans longer than a day are drawn as day counts, shorter ones as hours, minutes and
 * seconds.
 */
using System;
using System.Collections.Generic;
using MovementEffects;
using TMPro;
using UnityEngine;
using Fabric.Crashlytics;

namespace net.fendenor.ginrummy
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class Countdown : MonoBehaviour
    {
        [SerializeField]
        private Color defaultColor;

        [SerializeField]
        private Color timeOutColor;

        private TimeSpan remainingTime;

        /// <summary>
        /// Value of realtimeSinceStartup when the app was paused.
        /// </summary>
        private float pauseTime;

        private Action onComplete;

        private Action<float> onUpdate;

        private string textFormat;

        private CoroutineHandle countdownCoroutine;

        private TextMeshProUGUI textMesh;

        private TextMeshProUGUI TextMesh
        {
            get
            {
                return textMesh ?? (textMesh = GetComponent<TextMeshProUGUI>());
            }
        }

        public void SetRemainingTime(TimeSpan remaining)
        {
            remainingTime = remaining;
            UpdateTextMesh();
        }

        /// <summary>
        /// Falls back to zero and reports to Crashlytics when TimeSpan.FromSeconds throws, as it
        /// does for NaN or for values beyond TimeSpan's range.
        /// </summary>
        private TimeSpan SecondsToTimeSpan(float seconds)
        {
            try
            {
                return TimeSpan.FromSeconds(seconds);
            }
            catch (Exception ex)
            {
                Crashlytics.RecordCustomException("TimeSpan parse exception", "Failed to parse remaining time. Value was: " + seconds, ex.StackTrace);
                return TimeSpan.Zero;
            }
        }

        public void SetRemainingTime(float seconds)
        {
            TimeSpan remaining = SecondsToTimeSpan(seconds);
            SetRemainingTime(remaining);
        }

        public void StartCountdown(Action onCompleteAction = null, string format = null, Action<float> onUpdateAction = null)
        {
            // Spans of two days or more (Days > 1) are displayed but never counted down.
            if (remainingTime.Days > 1)
                return;
            textFormat = format;
            // Kills the previous handle, so two loops never tick the same label.
            Timing.KillCoroutines(countdownCoroutine);
            onComplete = onCompleteAction;
            onUpdate = onUpdateAction;
            countdownCoroutine = Timing.RunCoroutine(CountdownCoroutine());
        }

        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                pauseTime = Time.realtimeSinceStartup;
            }
            else
            {
                // For example, pausing at 100 s and resuming at 130 s removes 30 s, and the next
                // tick continues from the reduced value.
                remainingTime = remainingTime.Subtract(SecondsToTimeSpan(Time.realtimeSinceStartup - pauseTime));
            }
        }

        private IEnumerator<float> CountdownCoroutine()
        {
            TimeSpan timePassed = new TimeSpan(0, 0, 1);
            // Draws the starting value at once instead of waiting one second for the first tick.
            SetRemainingTime(remainingTime);
            while (remainingTime.TotalSeconds > 0)
            {
                yield return Timing.WaitForSeconds(1);
                // Stops quietly if the label component has been destroyed.
                if (TextMesh == null)
                {
                    yield break;
                }
                TimeSpan remaining = remainingTime.Subtract(timePassed);
                if (onUpdate != null)
                {
                    onUpdate((long)remaining.TotalSeconds);
                }
                // SetRemainingTime also snaps anything under one second to zero, which is what
                // ends the loop.
                SetRemainingTime(remaining);
            }
            if (onComplete != null)
            {
                onComplete();
                onComplete = null;
            }
            onUpdate = null;
            // A default handle means no countdown is running.
            countdownCoroutine = default(CoroutineHandle);
        }

        private void UpdateTextMesh()
        {
            TextMesh.color = defaultColor;
            // For example, 150 days shows "99+ Days", 1.5 days shows "1 Day" and 2.5 days shows "2
            // Days". One day or less falls through to the clock format.
            if (remainingTime.TotalDays > 99)
            {
                TextMesh.text = "99+ Days";
            }
            else if (remainingTime.TotalDays > 1)
            {
                string text = remainingTime.TotalDays > 2 ? "s" : string.Empty;
                TextMesh.text = string.Format("{0} Day{1}", remainingTime.Days, text);
            }
            else
            {
                // Values under one second, including negatives after a long pause, are snapped to
                // zero and coloured with timeOutColor.
                if (remainingTime.TotalSeconds < 1)
                {
                    remainingTime = TimeSpan.Zero;
                    TextMesh.color = timeOutColor;
                }
                if (string.IsNullOrEmpty(textFormat))
                {
                    TextMesh.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                }
                else
                {
                    // A custom format gets hours, minutes and seconds as arguments 0, 1 and 2.
                    TextMesh.text = string.Format(textFormat, remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
                }
            }
        }
    }
}
