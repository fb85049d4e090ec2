/*
 * Shows one exclusive offer as an inbox entry in one of two layouts: a direct-purchase layout, or
 * an open-the-coin-shop layout. Which one appears depends on whether the offer carries a product.
 * Initialize fills the view from ExclusiveOfferData. OnEnable starts two coroutines that each wait
 * half a second and then read that data: one pulses and relabels the button, the other ticks an
 * expiry countdown. StartTimeout and StopTimeout put a loading widget on the buy button and take
 * it off, and both disabling and pausing remove it.
 */
using System;
using System.Collections;
using TMPro;
using net.fendenor.ginrummy.util;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class ExclusiveOfferItem : InboxBaseItem<ExclusiveOfferData>
    {
        [SerializeField] private TextMeshProUGUI header;
        [SerializeField] private TextMeshProUGUI description;
        [SerializeField] private RawImage icon;
        [SerializeField] private Image[] coinImages;
        [SerializeField] private GameObject openBuyCoinsImages;
        [SerializeField] private Button buyButton;
        [SerializeField] private Button openBuyCoinsButton;
        [SerializeField] private TextMeshProUGUI buyButtonText;
        [SerializeField] private TextMeshProUGUI openBuyCoinsButtonText;
        [SerializeField] private TextMeshProUGUI oldChipAmountText;
        [SerializeField] private TextMeshProUGUI currentChipAmountText;
        [SerializeField] private TextMeshProUGUI countdownText;

        public ExclusiveOfferData data;
        private IEnumerator buttonPulsate;
        private IEnumerator expireCountdown;

        /// <summary>
        /// The text is cleared first so an offer with no expiry, whose countdown loop never runs,
        /// shows nothing rather than a stale value.
        /// </summary>
        private void OnEnable()
        {
            countdownText.text = String.Empty;
            StartCoroutine(PulsateAnimation());
            expireCountdown = Countdown();
            StartCoroutine(expireCountdown);
        }

        /// <summary>
        /// Both coroutine handles are stopped and nulled, so the next enable starts fresh ones.
        /// </summary>
        private void OnDisable()
        {
            StopTimeout();
            if (buttonPulsate != null)
            {
                StopCoroutine(buttonPulsate);
                buttonPulsate = null;
            }

            if (expireCountdown != null)
            {
                StopCoroutine(expireCountdown);
                expireCountdown = null;
            }
        }

        /// <summary>
        /// Unity calls this on both pause and resume, so the loading widget is removed either way.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            StopTimeout();
        }

        public override void Initialize(ExclusiveOfferData data)
        {
            this.data = data;
            header.text = data.header;
            description.text = data.description;
            if (data.icon != null)
            {
                icon.texture = data.icon;
                icon.rectTransform.sizeDelta = new Vector2(data.icon.width, data.icon.height);
            }

            buyButtonText.text = data.buyButtonText;
            openBuyCoinsButtonText.text = data.buyButtonText;

            // With no product, the buy button, the amounts and every coin image are hidden, and
            // the open-coin-shop button and images show instead. With a product, exactly one coin
            // image is shown.
            if (data.proxyProduct == null)
            {
                buyButton.gameObject.SetActive(false);
                oldChipAmountText.gameObject.SetActive(false);
                currentChipAmountText.gameObject.SetActive(false);
                openBuyCoinsButton.gameObject.SetActive(true);
                openBuyCoinsImages.gameObject.SetActive(true);
                for (int i = 0; i < coinImages.Length; i++)
                {
                    coinImages[i].gameObject.SetActive(false);
                }
            }
            else
            {
                buyButton.gameObject.SetActive(true);
                buyButtonText.gameObject.SetActive(true);
                oldChipAmountText.gameObject.SetActive(true);
                currentChipAmountText.gameObject.SetActive(true);
                openBuyCoinsButton.gameObject.SetActive(false);
                openBuyCoinsImages.gameObject.SetActive(false);
                // The clamp writes back into the shared data object. For example, with three
                // images, index 5 becomes 2 and -1 becomes 0.
                data.coinImageIndex = Mathf.Clamp(data.coinImageIndex, 0, coinImages.Length - 1);
                for (int i = 0; i < coinImages.Length; i++)
                {
                    coinImages[i].gameObject.SetActive(i == data.coinImageIndex);
                }

                currentChipAmountText.text = string.Format("{0}\n<size=44>{1}</size>", data.proxyProduct.Amount,
                    "COINS");

                // The old amount comes from the product when it is set. Otherwise it appears only
                // for an amount of exactly 50000, with a fixed text.
                if (String.IsNullOrEmpty(data.proxyProduct.OldAmount))
                {
                    if (data.proxyProduct.AmountInLong == 50000)
                    {
                        oldChipAmountText.gameObject.SetActive(true);
                        oldChipAmountText.text = "30.000";
                    }
                    else
                    {
                        oldChipAmountText.gameObject.SetActive(false);
                    }
                }
                else
                {
                    oldChipAmountText.gameObject.SetActive(true);
                    oldChipAmountText.text = data.proxyProduct.OldAmount;
                }
            }
        }

        public void StartTimeout()
        {
            LoadingWidget.Add(buyButton.gameObject, new Vector2(50, 50), 30f, buyButtonText.gameObject);
        }

        private void StopTimeout()
        {
            LoadingWidget.Remove(buyButton.gameObject);
        }

        /// <summary>
        /// Data is read after the half-second wait, so Initialize must have run by then. Which loop
        /// runs depends on whether the offer has a product.
        /// </summary>
        private IEnumerator PulsateAnimation()
        {
            yield return new WaitForSeconds(0.5f);
            buttonPulsate = data.proxyProduct == null ? PulsateOpenBuyCoinsButton() : PulsateBuyButton();
            StartCoroutine(buttonPulsate);
        }

        /// <summary>
        /// Alternates every 7 seconds between a heartbeat with a fixed label and a still button
        /// showing the price. Once this starts, it overwrites the label that Initialize set.
        /// </summary>
        private IEnumerator PulsateBuyButton()
        {
            bool textSwitch = true;
            float switchDuration = 7f;
            while (true)
            {
                if (textSwitch)
                {
                    buyButtonText.text = "WIN BIG";
                    yield return ViewUtil.HeartbeatCoroutine(buyButton.gameObject, switchDuration);
                }
                else
                {
                    buyButtonText.text = string.Format("{0} {1}", "ONLY", data.proxyProduct.PriceFormattedWithCurrency);
                    yield return new WaitForSeconds(switchDuration);
                }

                textSwitch = !textSwitch;
            }
        }

        private IEnumerator PulsateOpenBuyCoinsButton()
        {
            while (true)
            {
                yield return ViewUtil.HeartbeatCoroutine(openBuyCoinsButton.gameObject, 10f);
            }
        }

        /// <summary>
        /// A past or default expirationDate gives a non-positive span, so the loop is skipped and
        /// the text stays empty. The one-second wait object is created once and reused on every
        /// tick.
        /// </summary>
        private IEnumerator Countdown()
        {
            yield return new WaitForSeconds(0.5f);
            var expireSpan = data.expirationDate - DateTime.Now;
            WaitForSeconds oneSecWait = new WaitForSeconds(1f);
            while (expireSpan.TotalSeconds > 0)
            {
                // The 00 format rounds the fractional TotalHours, so one hour is subtracted when
                // minutes are 30 or more. For example, 2h45m gives 2.75 - 1 = 1.75, shown as 02,
                // and 2h15m gives 2.25, also shown as 02.
                var hours = expireSpan.Minutes >= 30 ? expireSpan.TotalHours - 1 : expireSpan.TotalHours;
                var timeText = string.Format("{0:00}:{1:00}:{2:00}", hours, expireSpan.Minutes, expireSpan.Seconds);
                countdownText.text = timeText;
                yield return oneSecWait;
                expireSpan = data.expirationDate - DateTime.Now;
            }
        }
    }
}
