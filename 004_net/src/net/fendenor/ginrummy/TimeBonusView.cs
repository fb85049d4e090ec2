/*
 * Drives the time-bonus button: while enabled, a coroutine polls the manager once a second and
 * shows either the countdown with its fill bar or the COLLECT label once a bonus is claimable.
 * Pressing the button claims through a request signal when possible, otherwise toggles the
 * dropdown popup, or shows a notification once every bonus is taken. The button stays disabled
 * while a claim is pending and is re-enabled by the response signal or a five-second fallback.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.signals;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class TimeBonusView : strange.extensions.mediation.impl.View
    {
        private const string collect = "COLLECT";
        /// <summary>
        /// Fill band limits: a ratio of 0 maps to 0.09 and 1 to 0.88.
        /// </summary>
        private const float countdownImageMax = 0.88f;
        private const float countdownImageMin = 0.09f;

        [Inject] public ITimeBonusManager timeBonusManager { get; set; }

        [Inject] public TimeBonusRequestSignal timeBonusRequestSignal { get; set; }

        [Inject] public IAudioManager audioManager { get; set; }

        [Inject] public TimeBonusSignal timeBonusSignal { get; set; }
        [Inject] public INotificationManager notificationManager { get; set; }

        public Image countdownImage;
        public TextMeshProUGUI countdownText;
        public DropdownPopup popup;

        private Button collectButton;
        private IEnumerator timeCheckRoutine;

        protected override void Awake()
        {
            base.Awake();

            // GetComponentInChildren also checks this object itself, then its children, and keeps
            // the first Button found.
            collectButton = gameObject.GetComponentInChildren<Button>();
        }

        protected override void Start()
        {
            base.Start();

            // Added in Start and removed only in OnDestroy, so responses still re-enable the
            // button while the view is disabled.
            timeBonusSignal.AddListener(OnTimeBonus);
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            StartTimeCheck();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Pauses polling while hidden; OnEnable restarts it and refreshes at once.
            StopTimeCheck();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            timeBonusSignal.RemoveListener(OnTimeBonus);
        }

        private void StartTimeCheck()
        {
            // Stopping first keeps at most one routine alive and clears the field, so the null
            // check below passes.
            StopTimeCheck();

            if (timeCheckRoutine == null)
            {
                timeCheckRoutine = TimeCheckRoutine();

                StartCoroutine(timeCheckRoutine);
            }
        }

        private void StopTimeCheck()
        {
            if (timeCheckRoutine != null)
            {
                StopCoroutine(timeCheckRoutine);
                timeCheckRoutine = null;
            }
        }

        public void CollectButtonPressed()
        {
            // Checked before CanClaimBonus so a finished day shows the notification rather than
            // the popup.
            if (timeBonusManager.AllBonusClaimed())
            {
                ShowAllCollectedNotification();
                return;
            }

            if (timeBonusManager.CanClaimBonus)
            {
                audioManager.PlaySfx("Time bonus collect");

                popup.ClosePopup();
                collectButton.interactable = false;

                timeBonusRequestSignal.Dispatch(timeBonusManager.CurrentBonusValue);
            
                // if the player clicks the COLLECT button, a huge timeout may occur.
                // Show the clickable screen only in timeouts
                // Allow clicking again after 5 seconds to workaround that situation
                // Otherwise, the COLLECT button can only be clicked again if the player quit and relaunch the game.
                Invoke("SetCollectButtonInteractable", 5f);
            }
            else
            {
                audioManager.PlaySfx("Button click");
                popup.TogglePopup();
            }
        }

        private void SetRemainingTime(float remainingDuration)
        {
            if (timeBonusManager.CanClaimBonus)
            {
                // Comparing with the current label plays the ready sound once, on the switch, not
                // every second; the fill bar keeps its last value.
                if (!countdownText.text.Equals(collect))
                {
                    audioManager.PlaySfx("Time bonus ready");
                    countdownText.text = collect;
                    countdownText.fontSize = 22;
                }
            }
            else
            {
                float ratio = (remainingDuration) / timeBonusManager.CurrentBonusTime;
                countdownImage.fillAmount = GetCountdownImageClampedRatio(ratio);
            
                // Same formatting as the popup cell: 6005 seconds shows as 100:05.
                float minutes = Mathf.Floor(remainingDuration / 60);
                string format = minutes >= 100 ? "{0:000}:{1:00}" : "{0:00}:{1:00}";
            
                string text = String.Format(format,
                    minutes, TimeSpan.FromSeconds(remainingDuration).Seconds);
                countdownText.text = text;
                countdownText.fontSize = 38;
            }
        }

        private IEnumerator TimeCheckRoutine()
        {
            // One WaitForSeconds is reused for every tick, and the first refresh happens before
            // any wait.
            var waitOneSecond = new WaitForSeconds(1);

            while (true)
            {
                DateTime now = DateTime.Now;
                SetRemainingTime((float) timeBonusManager.RemainingSeconds(now));

                yield return waitOneSecond;
            }
        }

        /// <summary>
        /// Linear map into the band: 0.5 gives 0.485, and ratios outside 0 to 1 land outside 0.09
        /// to 0.88.
        /// </summary>
        public static float GetCountdownImageClampedRatio(float ratio)
        {
            return (ratio * (countdownImageMax - countdownImageMin)) + countdownImageMin;
        }

        public void OnTimeBonus(TimeBonusResponse response)
        {
            // This request may or may not have been initiated by our client.
            // We simply wish to unlock the COLLECT button when a time bonus is returned.
            SetCollectButtonInteractable();
        }


        private void SetCollectButtonInteractable()
        {
            collectButton.interactable = true;
        }

        public void FlyerAnimationFinished()
        {
            // Shows the all-collected message only when no bonus remains.
            if (timeBonusManager.AllBonusClaimed())
            {
                ShowAllCollectedNotification();
            }
        }

        private void ShowAllCollectedNotification()
        {
            string message = "You have collected all your bounty for today.\nComeback tommorow & Get More";
            notificationManager.ShowNotification(message, Notification.defaultTimeout, Notification.NotificationId.SamTip);
        }
    }
}
