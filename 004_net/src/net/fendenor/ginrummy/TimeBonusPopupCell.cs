/*
 * Shows one step of the time-bonus sequence: on enable the cell compares its index with the
 * manager's current bonus index and renders as claimed, current or pending. Only the current cell
 * refreshes its countdown each frame; the others keep what OnEnable set.
 */
using System;
using net.fendenor.gaminglib.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class TimeBonusPopupCell : strange.extensions.mediation.impl.View
    {
        [Inject]
        public ITimeBonusManager timeBonusManager { get; set; }

        private const int COLLECTED_FONT_SIZE = 42;
    
        private const int PENDING_FONT_SIZE = 32;
    
        public Sprite brokenPigSprite;
    
        public Sprite pigSprite;

        public Image pigImage;

        public Image countdownImage;

        public TextMeshProUGUI collectedText;
    
        public TextMeshProUGUI pendingText;
    
        public TextMeshProUGUI countdownText;

        public int index;

        private bool isCurrent;

        protected override void OnEnable()
        {
            base.OnEnable();
            SetStatus();
        }

        public void Update()
        {
            if (isCurrent)
            {
                // Reads the clock every frame instead of counting down, so the text follows the
                // manager's remaining time.
                DateTime now = DateTime.Now;
                SetRemainingTime((float) timeBonusManager.RemainingSeconds(now));
            }
        }

        private void SetStatus()
        {
            if (index < timeBonusManager.CurrentBonusIndex)
            {
                SetClaimed();
            }
            else if (index == timeBonusManager.CurrentBonusIndex)
            {
                SetCurrent();
            }
            else
            {
                SetPending();
            }
        }

        private void SetCurrent()
        {
            isCurrent = true;
            SetRemainingTime((float) timeBonusManager.RemainingSeconds(DateTime.Now));
        
            collectedText.gameObject.SetActive(false);
        
            pendingText.gameObject.SetActive(true);
            pendingText.text = TextUtil.GetFormattedChipString(timeBonusManager.BonusValueForIndex(index)) + " COINS";
            // The current cell uses the larger size on pendingText, which shows its coin value.
            pendingText.fontSize = COLLECTED_FONT_SIZE;
        
            countdownText.color = Color.green;
        
            pigImage.sprite = pigSprite;
        }

        private void SetClaimed()
        {
            isCurrent = false;
            SetRemainingTime(0);

            // Overrides the fill SetRemainingTime(0) produced, leaving a claimed cell empty.
            countdownImage.fillAmount = 0;
        
            collectedText.gameObject.SetActive(true);
            collectedText.text = "COLLECTED";

            pendingText.gameObject.SetActive(false);

            countdownText.color = new Color(207/255.0f, 208/255.0f, 210/255.0f);
        
            pigImage.sprite = brokenPigSprite;
        }

        private void SetPending()
        {
            isCurrent = false;
            SetRemainingTime(timeBonusManager.BonusTimeForIndex(index));

            // The fill computed from the full bonus time is overridden to a full 1.
            countdownImage.fillAmount = 1;
        
            collectedText.gameObject.SetActive(false);
        
            pendingText.gameObject.SetActive(true);
            pendingText.text = "KEEP ON PLAYING";
            pendingText.fontSize = PENDING_FONT_SIZE;
        
            countdownText.color = Color.green;
        
            pigImage.sprite = pigSprite;
        }

        private void SetRemainingTime(float remainingDuration)
        {
            // Remaining time over the current bonus's total becomes a fill inside TimeBonusView's
            // 0.09 to 0.88 band.
            float ratio = (remainingDuration) / timeBonusManager.CurrentBonusTime;
            countdownImage.fillAmount = TimeBonusView.GetCountdownImageClampedRatio(ratio);
        
            float minutes = Mathf.Floor(remainingDuration / 60);
            // Three minute digits from 100 minutes on: 125 seconds gives 02:05, 6005 seconds gives
            // 100:05.
            string format = minutes >= 100 ? "{0:000}:{1:00}" : "{0:00}:{1:00}";
            string text = String.Format(format,
                minutes, TimeSpan.FromSeconds(remainingDuration).Seconds);
            countdownText.text = text;
        }
    }
}
