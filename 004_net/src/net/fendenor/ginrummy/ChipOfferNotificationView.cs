/*
 * Shows a timed, sliding chip-purchase offer on the top canvas and handles the buy or dismiss
 * outcome. The static ShowNotification loads and fills the prefab, and Present slides it in and
 * then starts the countdown and button animation. Buying dispatches a purchase request and listens
 * for the result; a verified purchase just closes the view. Dismissing, a failed purchase or the
 * countdown running out files the offer to the inbox with the remaining time before closing. Close
 * stops the coroutines and listeners, then Hide shrinks and destroys the object.
 */
using System;
using System.Collections;
using BillingUnityLibraries.helpers;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wellezo.GinRummyPlus.Analytics;
using Campaign = net.fendenor.ginrummy.campaign.Campaign;

namespace net.fendenor.ginrummy
{
    public class ChipOfferNotificationView : View
    {
        /// <summary>
        /// Total offer lifetime in seconds; the countdown starts here, and the value still left
        /// when the popup closes becomes the inbox expiry.
        /// </summary>
        private const int expireDuration = 900;
        /// <summary>
        /// The countdown loop stops once the remaining time reaches this value, so the popup stays
        /// up for about 61 of the 900 seconds.
        /// </summary>
        private const int notificationDisplayDuration = 900 - 61; // seconds

        public TextMeshProUGUI headerText;
        public TextMeshProUGUI messageText;
        public TextMeshProUGUI countdownText;
        public TextMeshProUGUI oldChipAmountText;
        public TextMeshProUGUI currentChipAmountText;
        public TextMeshProUGUI buttonText;
        public Button buyButton;
        public Texture dogSprite;

        public Image[] coinImages;

        /// <summary>
        /// Resting height and x position captured in Awake; Present slides the view down from y =
        /// height to y = 0 along this x.
        /// </summary>
        private float height;
        private float xPosition;
        /// <summary>
        /// Seconds left on the offer; Countdown decrements it and AddOfferToInbox turns it into the
        /// inbox expiration time.
        /// </summary>
        private float remainingDuration;

        private RectTransform rectTransform;
        private IEnumerator countdownCoroutine;
        private IEnumerator buttonAnimation;

        private ProxyProduct proxyProduct;
        /// <summary>
        /// Index of the single visible coin image, kept so the inbox copy of the offer shows the
        /// same image.
        /// </summary>
        private int coinImageIndex;

        [Inject]
        public StartPurchaseProductSignal startPurchaseProductSignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public PurchaseFailedSignal purchaseFailedSignal { get; set; }

        [Inject]
        public PurchaseVerifiedSignal purchaseVerifiedSignal { get; set; }

        [Inject]
        public ExclusiveOfferAddedSignal exclusiveOfferAddedSignal { get; set; }

        [Inject]
        public CampaignModel campaignModel { get; set; }

        [Inject]
        public IZTrackManager zTrackManager { get; set; }

        [Inject]
        public ZTrackHelper zTrackHelper { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public PurchaseAnalytics purchaseAnalytics { get; set; }

        protected override void Awake()
        {
            base.Awake();
            // The cast assumes the view sits under a Canvas, so its transform is a RectTransform.
            rectTransform = gameObject.transform as RectTransform;
            height = rectTransform.sizeDelta.y;
            xPosition = rectTransform.anchoredPosition.x;
        }

        /// <summary>
        /// A null product shows nothing. Otherwise the prefab is instantiated under the object
        /// tagged "TopCanvas", filled with texts and images, and then presented.
        /// </summary>
        public static void ShowNotification(ProxyProduct proxyProduct, int productSortOrder)
        {
            if (proxyProduct == null)
            {
                return;
            }

            var prefab = (GameObject)Resources.Load("ChipOfferNotificationView");
            var notificationView = Instantiate(prefab);

            var canvas = GameObject.FindWithTag("TopCanvas");
            // Passing false keeps the prefab's local layout instead of preserving its world
            // position under the new parent.
            notificationView.transform.SetParent(canvas.transform, false);

            var signalBindings = notificationView.GetComponent<ChipOfferNotificationView>();
            if (String.IsNullOrEmpty(proxyProduct.OldAmount))
            {
                // With no old amount given, a product of exactly 50000 still gets a fixed
                // old-amount line; every other amount hides that line.
                if (proxyProduct.AmountInLong == 50000)
                {
                    signalBindings.oldChipAmountText.gameObject.SetActive(true);
                    signalBindings.oldChipAmountText.text = string.Format("30.000 <size=32>{0}</size>", "COINS");
                }
                else
                {
                    signalBindings.oldChipAmountText.gameObject.SetActive(false);
                }
            }
            else
            {
                signalBindings.oldChipAmountText.gameObject.SetActive(true);
                signalBindings.oldChipAmountText.text = string.Format("{0} <size=32>{1}</size>", proxyProduct.OldAmount, "COINS");
            }

            signalBindings.currentChipAmountText.text = string.Format("{0} <size=40>{1}</size>", proxyProduct.Amount, "COINS");
            signalBindings.headerText.text = "PLEASE, DON'T LET IT END THIS WAY!";
            signalBindings.messageText.text = "Boost your Bankroll now\nand afford next game's bet!";
            signalBindings.buttonText.text = "WIN BIG";

            signalBindings.proxyProduct = proxyProduct;
            // Sort order picks the coin image, clamped to the array: with 4 images, an order of 7
            // gives index 3 and a negative order gives 0.
            signalBindings.coinImageIndex = Mathf.Clamp(productSortOrder, 0, signalBindings.coinImages.Length - 1);

            for (var i = 0; i < signalBindings.coinImages.Length; i++)
            {
                var image = signalBindings.coinImages[i];
                image.gameObject.SetActive(i == signalBindings.coinImageIndex);
            }

            signalBindings.Present();
        }

        public void CloseButtonPressed()
        {
            // Dismissing keeps the offer: it goes to the inbox before the "cancel" event is sent
            // and the view is closed.
            AddOfferToInbox();
            SendOfferEvent("cancel");
            Close();
        }

        private void Close()
        {
            // Removes the purchase listeners, which BuyButtonPressed adds only when a purchase
            // starts, so a result after closing no longer reaches this view.
            purchaseFailedSignal.RemoveListener(OnPurchaseFail);
            purchaseVerifiedSignal.RemoveListener(OnPurchaseVerify);
            LoadingWidget.Remove(buyButton.gameObject);
            StopCoroutines();
            Hide();
        }

        public void BuyButtonPressed()
        {
            if (proxyProduct == null)
            {
                Close();
                return;
            }
            // Outside a table the bet is 0 when the purchase context is recorded.
            var betValue = gameModel.TableInfo != null ? (int)gameModel.TableInfo.bet : 0;
            userModel.purchaseModel = new PurchaseModel("table", purchaseAnalytics.GetRoomAndBet(betValue), "offer");
            // Listeners are attached before the purchase is dispatched, so a quickly reported
            // result is not missed.
            purchaseFailedSignal.AddListener(OnPurchaseFail);
            purchaseVerifiedSignal.AddListener(OnPurchaseVerify);
            var developerPayload = new DeveloperPayload();
            developerPayload.userId = userModel.UserId;
            developerPayload.productId = proxyProduct.Identifier;
            developerPayload.campaignName = Campaign.Type.not_enough_coins_for_next_bet.ToString();
            startPurchaseProductSignal.Dispatch(developerPayload);
            // The loading spinner stays on the buy button until Close removes it after a purchase
            // result or dismissal.
            LoadingWidget.Add(buyButton.gameObject, new Vector2(50, 50), 30f, buttonText.gameObject);
            SendOfferEvent("click");
        }

        private void Present()
        {
            // The lambda maps t to y = height * (1 - t); t = 0 puts the view one height up and t =
            // 1 at 0. endSlideAction then snaps it exactly to 0.
            var slideCoroutine = new PeakCoroutine(t =>
            {
                rectTransform.anchoredPosition = new Vector2(xPosition, height * (1 - t));
            });
            Action endSlideAction = () =>
            {
                rectTransform.anchoredPosition = new Vector2(xPosition, 0);
            };

            CoroutineChain.StartChain(StartCoroutine)
                .Add(() =>
                {
                    gameObject.SetActive(true);
                    gameObject.transform.SetAsLastSibling();
                })
                .Add(ViewUtil.BaseCoroutine(slideCoroutine, 0.3f, callback: endSlideAction))
                .Add(() =>
                {
                    // The countdown and button animation start only after the slide finishes, and
                    // their enumerators are stored so StopCoroutines can stop them.
                    countdownCoroutine = Countdown(expireDuration);
                    StartCoroutine(countdownCoroutine);

                    buttonAnimation = ButtonAnimation();
                    StartCoroutine(buttonAnimation);
                    SendOfferEvent("see");
                })
                .Start();
        }

        private void Hide()
        {
            // Coroutines cannot start on an inactive object, so an inactive view returns here
            // without animating.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            var scaleCoroutine = new PeakCoroutine(t =>
            {
                // Only the x scale shrinks, from 1 to 0. The scale is reset to one after the
                // animation, just before the object is destroyed.
                rectTransform.localScale = new Vector3(1 - t, 1, 1);
            });

            Action endScaleAction = () =>
            {
                rectTransform.localScale = Vector3.one;
            };

            CoroutineChain.StartChain(StartCoroutine)
                .Add(ViewUtil.BaseCoroutine(scaleCoroutine, 0.3f, callback: endScaleAction))
                .Add(() =>
                {
                    Destroy(gameObject);
                })
                .Start();
        }

        private IEnumerator Countdown(int countdown)
        {
            remainingDuration = countdown;

            // Starting at 900, the loop shows 00:15:00 down to 00:14:00 once a second and exits at
            // 839, which is the time handed to the inbox.
            while (remainingDuration > notificationDisplayDuration)
            {
                var timeSpan = TimeSpan.FromSeconds(remainingDuration);
                var timeText = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
                countdownText.text = timeText;
                yield return new WaitForSeconds(1f);
                remainingDuration -= 1;
            }

            // Expiry is treated like a dismissal, so the offer is still filed to the inbox.
            CloseButtonPressed();
        }

        private IEnumerator ButtonAnimation()
        {
            var textSwitch = true;
            const float switchDuration = 7;

            // Loops until stopped. It alternates every 7 seconds between a heartbeat pulse with
            // "WIN BIG" and a still button showing "ONLY" plus the price.
            while (true)
            {
                if (textSwitch)
                {
                    buttonText.text = "WIN BIG";
                    yield return ViewUtil.HeartbeatCoroutine(buyButton.gameObject, switchDuration);
                }
                else
                {
                    buttonText.text = string.Format("{0} {1}", "ONLY", proxyProduct.PriceFormattedWithCurrency);
                    yield return new WaitForSeconds(switchDuration);
                }

                textSwitch = !textSwitch;
            }
        }

        private void StopCoroutines()
        {
            // Each reference is cleared after stopping, so a second call does nothing.
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
                countdownCoroutine = null;
            }

            if (buttonAnimation != null)
            {
                StopCoroutine(buttonAnimation);
                buttonAnimation = null;
            }
        }

        private void AddOfferToInbox()
        {
            var exclusiveOfferData = new ExclusiveOfferData();
            exclusiveOfferData.proxyProduct = proxyProduct;
            exclusiveOfferData.header = "PLEASE, DON'T LET IT END THIS WAY!";
            exclusiveOfferData.description = "Boost your Bankroll now\nand afford next game's bet!";
            exclusiveOfferData.icon = dogSprite;
            exclusiveOfferData.coinImageIndex = coinImageIndex;
            exclusiveOfferData.buyButtonText = "WIN BIG";
            // Expiry is now plus the countdown time left, for example now + 839 seconds when the
            // countdown ran out.
            exclusiveOfferData.expirationDate = DateTime.Now.AddSeconds(remainingDuration);
            exclusiveOfferData.campaignType = Campaign.Type.not_enough_coins_for_next_bet;
            exclusiveOfferAddedSignal.Dispatch(exclusiveOfferData);

            var campaign = new Campaign();
            campaignModel.AddOrUpdateCampaign(campaign, Campaign.Type.not_enough_coins_for_next_bet);
        }

        private void OnPurchaseFail(ErrorCode code)
        {
            // A failed purchase is handled like a dismissal: the offer goes to the inbox and a
            // "cancel" event is sent.
            CloseButtonPressed();
        }

        private void OnPurchaseVerify()
        {
            // A verified purchase closes without filing the offer to the inbox.
            Close();
        }

        private void SendOfferEvent(string state)
        {
            // With no product, the event carries an empty sku and amount 0; the long amount is
            // cast to int for the tracking call.
            string sku = proxyProduct == null ? string.Empty : proxyProduct.Identifier;
            long amount = proxyProduct == null ? 0 : proxyProduct.AmountInLong;

            var taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy("table", state, Campaign.Type.not_enough_coins_for_next_bet.ToString(), sku, zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendOfferEvent((int)amount, taxonomy);
        }
    }
}
