/*
 * Tournament header view that shows the prize text and a countdown of the tournament's remaining
 * time, run on an injected coroutine runner rather than on this view. SetHeaderText takes the
 * remaining seconds and the realtime moment they were valid, subtracts the time since then, and
 * starts a one-second countdown. The countdown switches to the below-threshold color under 30
 * minutes and raises the expired signal at zero. Time spent paused is subtracted on resume, and
 * the view stays invisible until Show sets its alpha.
 */
using System.Collections;
using TMPro;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentHeader : View
    {
        [Inject]
        public ICoroutineRunner CoroutineRunner { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public TournamentTimeExpiredSignal TournamentTimeExpiredSignal { get; set; }
        
        [Inject]
        public TournamentModel TournamentModel { get; set; }

        [SerializeField]
        private TextMeshProUGUI remainingTimeText;

        [SerializeField]
        private TextMeshProUGUI headerText;

        [SerializeField]
        private CanvasGroup canvasGroup;

        /// <summary>
        /// In seconds: 1800 is 30 minutes, below which the text takes the below-threshold color.
        /// </summary>
        private const long CountdownThreshold = 1800L;

        private float currentRemainingTime;

        private float pauseTime;

        private readonly Color32 aboveThresholdColor = new Color32(0, 255, 33, 255);
        private readonly Color32 belowThresholdColor = new Color32(255, 0, 33, 255);

        private IEnumerator countdown;
        
        private void OnApplicationPause(bool isPaused)
        {
            if (isPaused)
            {
                pauseTime = Time.realtimeSinceStartup;
            }
            else
            {
                var timePassed = Time.realtimeSinceStartup - pauseTime;
                currentRemainingTime -= timePassed;
            }
        }

        protected override void Start()
        {
            base.Start();
            // Hidden at start; only Show makes the canvas group visible.
            Hide();
        }

        public void Show()
        {
            canvasGroup.alpha = 1;
        }

        public void Hide()
        {
            canvasGroup.alpha = 0;
        }

        public void SetHeaderText(long remainingTime, float latestUpdate)
        {
            // Stored before the early returns, so the value is kept even when no countdown starts.
            currentRemainingTime = remainingTime;
            
            // shouldn't update header if user didn't watched their cards 
            if (latestUpdate.Equals(0))
                return;

            if (CoroutineRunner == null) {
                PeakLogger.E("Coroutine runner is missing on tournament header!", null);
                return;
            }
            
            var now = Time.realtimeSinceStartup;

            // Example: 3600 seconds valid at realtime 100, with now at 130.4, gives 3600 - 30 =
            // 3570.
            if (now > latestUpdate)
            {
                currentRemainingTime -= (long) Mathf.Round(now - latestUpdate);
            }

            // Already expired on arrival: zeros are shown and the signal fires without starting a
            // countdown.
            if (currentRemainingTime <= 0) {
                remainingTimeText.text = $"{0:00}:{0:00}:{0:00}";
                TournamentTimeExpiredSignal.Dispatch();
                return;
            }
            
            // A fresh enumerator each call; stopping the old one first keeps two ticks from running at once.
            if(countdown != null)
                CoroutineRunner.stopCoroutine(countdown);
            countdown = Countdown();
            
            remainingTimeText.color = aboveThresholdColor;
            CoroutineRunner.startCoroutine(countdown);
            headerText.text = $"GET 12 WINS WITHOUT 3 LOSSES FOR <size=60>{TournamentModel.ChipsToEarn.ToChipFormat()}</size> PRIZE!";
        }

        private IEnumerator Countdown()
        {
            var updateInterval = new WaitForSeconds(1);
            while (true) {
                if (remainingTimeText == null)
                    break;
                
                // Decrements before displaying, so the first value shown is one below what
                // SetHeaderText computed; for example, 3570 shows 00:59:29.
                currentRemainingTime--;
                var remainingTime = System.TimeSpan.FromSeconds(currentRemainingTime);

                // With a day or more left, the text shows days and the loop stops, so this
                // countdown runs no further ticks or expiry.
                if (remainingTime.Days > 0)
                {
                    var addition = remainingTime.Days > 1 ? "s" : string.Empty;
                    remainingTimeText.text = $"{remainingTime.Days} Day{addition}";
                    break;
                }

                remainingTimeText.text = $"{remainingTime.Hours:00}:{remainingTime.Minutes:00}:{remainingTime.Seconds:00}";

                if (currentRemainingTime < CountdownThreshold)
                {
                    remainingTimeText.color = belowThresholdColor;
                }

                yield return updateInterval;

                // Checked after the wait, so the zero value stays on screen for a second before
                // the signal fires.
                if (currentRemainingTime <= 0) {
                    TournamentTimeExpiredSignal.Dispatch();
                    break;
                }
            }
        }
    }
}
