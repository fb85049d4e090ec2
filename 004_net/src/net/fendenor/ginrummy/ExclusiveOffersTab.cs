/*
 * Shows the inbox tab of exclusive offers: one scroller lists the manager's paid and rewarded-ad
 * offers first, then one cell per locked-feature unlock offer. SetView is the single refresh path;
 * activation, offer updates and unlock signals all call it, and it reloads the list and updates
 * the count badge. Taps send the player to a rewarded ad, a store purchase, the buy-coins view, a
 * custom web popup or a feature unlock. Each tap also sends a tracking event. Start subscribes to
 * the manager event and unlock signals, and OnDestroy removes the same handlers.
 */
using System.Collections.Generic;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using TMPro;
using EnhancedUI.EnhancedScroller;
using Wellezo.GinRummyPlus.Analytics;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy {
    public class ExclusiveOffersTab : InboxScrollTab<ExclusiveOfferItem, ExclusiveOfferData> {
        [SerializeField]
        private EnhancedScrollerCellView unlockOfferPrefab;

        [SerializeField]
        private EnhancedScrollerCellView exclusiveOfferPrefab;

        [SerializeField]
        private TextMeshProUGUI itemCount;

        [SerializeField]
        private GameObject noOfferCell;

        [SerializeField]
        private Texture videoIconTexture;

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public StartPurchaseProductSignal startPurchaseProductSignal { get; set; }

        [Inject]
        public ExclusiveOfferManager exclusiveOfferManager { get; set; }

        [Inject]
        public RewardedAdManager rewardedAdManager { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public LockedFeaturesBuySignal lockedFeaturesBuySignal { get; set; }

        [Inject]
        public PrivateTableUnlockedSignal privateTableUnlockedSignal { get; set; }

        [Inject]
        public ChatUnlockedSignal chatUnlockedSignal { get; set; }

        [Inject]
        public AutoSortUnlockedSignal autoSortUnlockedSignal { get; set; }

        [Inject]
        public SettingsModel settingsModel { get; set; }

        [Inject]
        public IZTrackManager zTrackManager { get; set; }

        [Inject]
        public ZTrackHelper zTrackHelper { get; set; }

        [Inject]
        public FeaturesAnalytics featuresAnalytics { get; set; }

        [Inject]
        public PurchaseAnalytics purchaseAnalytics { get; set; }

        [Inject]
        public WebViewPopups webViewPopups { get; set; }

        [Inject]
        public LobbyModel lobbyModel { get; set; }

        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        /// <summary>
        /// Repeats the base class's delegate assignment after base.Awake; the result is the same
        /// object either way.
        /// </summary>
        protected override void Awake() {
            base.Awake();

            scroller.Delegate = this;
        }

        protected override void Start() {
            base.Start();
            // Each subscription here has a matching removal in OnDestroy, so a destroyed tab gets
            // no further refresh callbacks.
            exclusiveOfferManager.onOffersUpdated += OnOffersUpdated;
            privateTableUnlockedSignal.AddListener(UnlockSignalArrived);
            chatUnlockedSignal.AddListener(UnlockSignalArrived);
            autoSortUnlockedSignal.AddListener(AutoSortUnlockSignalArrived);
        }

        protected override void OnDestroy() {
            exclusiveOfferManager.onOffersUpdated -= OnOffersUpdated;
            privateTableUnlockedSignal.RemoveListener(UnlockSignalArrived);
            chatUnlockedSignal.RemoveListener(UnlockSignalArrived);
            autoSortUnlockedSignal.RemoveListener(AutoSortUnlockSignalArrived);
            base.OnDestroy();
        }

        protected override void OnActive() {
            base.OnActive();
            // Expired offers are pruned before SetView, so the list, the badge and the "see"
            // events below all leave them out.
            exclusiveOfferManager.RemoveExpiredOffers();
            SetView();
            // One "see" offer event per listed offer; rewarded-ad offers also send an ad
            // performance "see". Unlock offers send no events here.
            for (int i = 0; i < exclusiveOfferManager.OfferCount; i++) {
                var exclusiveOfferData = exclusiveOfferManager.offers[i];
                SendOfferEvent(exclusiveOfferData, "see");
                if (exclusiveOfferData.campaignType == Campaign.Type.rewarded_ad_video) {
                    SendAdPerformanceEvent("see");
                }
            }
        }

        protected override void OnDeactive() {
            base.OnDeactive();
            // Clears the unlock that was waiting on a gem purchase (set in OnUnlockButtonPressed)
            // once the tab is left.
            exclusiveOfferManager.intendedFeatureUnlock = null;
        }

        public override bool HasData() {
            // Unlock offers count too, so the tab has data even when the manager has no offers,
            // e.g. 0 offers + 2 unlock offers = 2.
            var inboxItemCount = exclusiveOfferManager.OfferCount + exclusiveOfferManager.UnlockOfferCount;
            return inboxItemCount > 0;
        }

        public override void LoadData(List<ExclusiveOfferData> inboxData) {
            // Reorders the caller's list in place, so the manager's own offers list keeps the new
            // order. The base LoadData only appends, hence the Clear before it.
            MoveRewardedAdOfferItemToEnd(inboxData);
            data.Clear();
            base.LoadData(inboxData);
        }

        public override int GetNumberOfCells(EnhancedScroller scroller) {
            // Unlock cells follow the data cells and are not stored in data; e.g. 3 offers and 2
            // unlock offers give 5 cells.
            return data.Count + exclusiveOfferManager.UnlockOfferCount;
        }

        public override float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            // Every cell, offer or unlock, gets the same fixed height.
            return 221;
        }

        public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            // Indices below data.Count are offers; the rest map to unlock offers by subtracting
            // data.Count, so with 3 offers dataIndex 4 becomes unlock index 1.
            if (dataIndex < data.Count) {
                var inboxData = data[dataIndex];

                if (inboxData.campaignType == Campaign.Type.custom_webview) {
                    // Custom web-view offers use their own prefab and call OnCellButtonPressed;
                    // every other offer uses the base prefab, whose press comes back through
                    // OnButtonPressed.
                    var cellView = scroller.GetCellView(exclusiveOfferPrefab) as ExclusiveOfferCell;
                    cellView.Initialize(inboxData, OnCellButtonPressed);
                    return cellView;
                } else {
                    return base.GetCellView(scroller, dataIndex, cellIndex);
                }
            } else {
                var cellView = scroller.GetCellView(unlockOfferPrefab) as ExclusiveUnlockOfferCell;
                cellView.SetData(dataIndex - data.Count, userModel, OnUnlockButtonPressed);
                return cellView;
            }
        }

        public void OnCellButtonPressed(ExclusiveOfferData cellData) {
            // Only custom web-view offers with a non-empty popup_url in the lobby model's response
            // do anything; otherwise the tap is ignored.
            if(cellData.campaignType == Campaign.Type.custom_webview) {
                CustomWebPopupResponse response = lobbyModel.customWebPopupResponse;
                if(response != null && response.data != null && !string.IsNullOrEmpty(response.data.popup_url)) {
                    loadingWidgetController.ShowLoadingWidget();
                    lobbyModel.customWebPopup = webViewPopups.CreateNewWebViewPopup();
                    // The display check always returns true; the action callback clears the popup
                    // through CustomWebPopupDismiss, and the last callback hides the loading
                    // widget shown just above.
                    lobbyModel.customWebPopup.LoadAndConditionalDisplayUrl(response.data.popup_url, () => { return true; }, (actionUrl) => {
                        CustomWebPopupDismiss(actionUrl);
                    }, () => {
                        loadingWidgetController.HideLoadingWidget();
                    });
                }
            }
        }

        private void CustomWebPopupDismiss(string actionUrl) {
            lobbyModel.customWebPopup = null;
        }

        /// <summary>
        /// type is 0, 1 or 2 from ExclusiveUnlockOfferCell and is cast to FeatureType for analytics
        /// and the purchase model.
        /// </summary>
        public void OnUnlockButtonPressed(FeatureUnlock featureUnlock, int type) {
            featuresAnalytics.SetFeatureUnlockData((FeatureType)type, featureUnlock.gems, true, "inbox");
            // Too few gems: the unlock is kept in intendedFeatureUnlock and the buy-coins view
            // opens. Enough gems: the buy signal goes out with the unlock id.
            if (featureUnlock.gems > userModel.user.gems) {
                exclusiveOfferManager.intendedFeatureUnlock = featureUnlock;
                userModel.purchaseModel = new PurchaseModel("inbox", purchaseAnalytics.GetFeatureWithDuration(((FeatureType)type).ToString(), featureUnlock.durationInDays), "not_enough");
                BuyCoinsView.PresentBuyCoinsView("InboxUnlockOffer", true);
            } else {
                lockedFeaturesBuySignal.Dispatch(featureUnlock.id);
            }
        }

        public void UnlockSignalArrived() {
            SetView();
            GinCamera.UnloadTopScene();
        }

        public void AutoSortUnlockSignalArrived() {
            // Turns the auto sort setting on at once, then refreshes and closes the top scene like
            // the other unlock signals.
            settingsModel.AutoSortOn = true;
            SetView();
            GinCamera.UnloadTopScene();
        }

        /// <summary>
        /// Does not call the base implementation, so the base's collect sound is not played for
        /// offer taps.
        /// </summary>
        public override void OnButtonPressed(InboxBaseItem<ExclusiveOfferData> item) {
            var exclusiveOfferItem = (ExclusiveOfferItem)item;

            if (exclusiveOfferItem.data.campaignType == Campaign.Type.rewarded_ad_video) {
                // One GUID per tap ties the click, loaded and not-loaded monetization events for
                // this ad attempt together.
                string adId = System.Guid.NewGuid().ToString();
                SendAdMonetizationEvent("click", adId);
                SendAdPerformanceEvent("click");

                if (rewardedAdManager.IsLoaded("inbox")) {
                    SendAdMonetizationEvent("ad_loaded", adId);
                    RewardedAdManager.ShowRequest adShowRequest = new RewardedAdManager.ShowRequest {
                        serviceEndPoint = "daily_bonus",
                        placement = "inbox",
                        showNotification = true,
                        adId = adId,
                        adType = "rewarded"
                    };
                    rewardedAdManager.ShowAd(adShowRequest);
                    // The rewarded-ad offer is removed by campaign name straight after ShowAd is
                    // called.
                    exclusiveOfferManager.RemoveOfferWithCampaignName(Campaign.Type.rewarded_ad_video.ToString());
                } else {
                    SendAdMonetizationEvent("ad_not_loaded",adId);
                    notificationManager.ShowNotification("Sorry... There are no videos available at the moment.\nPlease try again later...", Notification.defaultTimeout, Notification.NotificationId.NoRewardedAd);
                }
            } else {
                // Offers without a proxy product open the buy-coins view; offers with one start a
                // store purchase. Both set the same kind of purchase model.
                if (exclusiveOfferItem.data.proxyProduct == null) {
                    OpenBuyCoinsView();

                    var itemDataCampaignType = exclusiveOfferItem.data == null ? string.Empty : exclusiveOfferItem.data.campaignType.ToString();
                    userModel.purchaseModel = new PurchaseModel("inbox", itemDataCampaignType, "offer");
                } else {
                    StartPurchase(exclusiveOfferItem);

                    var itemDataCampaignType = exclusiveOfferItem.data == null ? string.Empty : exclusiveOfferItem.data.campaignType.ToString();
                    userModel.purchaseModel = new PurchaseModel("inbox", itemDataCampaignType, "offer");
                }
            }
            // Sent for every tap, ad or purchase, after the branch above.
            SendOfferEvent(exclusiveOfferItem.data, "click");
        }

        private void SendAdMonetizationEvent(string state, string adId) {
            Taxonomy taxonomy = new Taxonomy("rewarded", state, "inbox", "unity_ads", zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendAdMonetizationEvent(0, taxonomy, adId);
        }

        private void SendAdPerformanceEvent(string state) {
            Taxonomy taxonomy = new Taxonomy("rewarded", "daily_bonus", "inbox", state, zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendAdPerformanceEvent(taxonomy, string.Empty);
        }

        private void SendOfferEvent(ExclusiveOfferData data, string state) {
            // Null data sends nothing. Without a proxy product the event carries an empty product
            // id and amount 0; the long amount is cast to int.
            if (data == null) {
                return;
            }
            var productIdentifier = data.proxyProduct == null ? string.Empty : data.proxyProduct.Identifier;
            var amount = data.proxyProduct == null ? 0 : data.proxyProduct.AmountInLong;

            Taxonomy taxonomy = new Taxonomy("inbox", state, data.campaignType.ToString(), productIdentifier, zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendOfferEvent((int)amount, taxonomy);
        }

        private void OnOffersUpdated() {
            SetView();
        }

        private void SetView() {
            LoadData(exclusiveOfferManager.offers);
            var inboxItemCount = exclusiveOfferManager.OfferCount + exclusiveOfferManager.UnlockOfferCount;
            // The badge's parent is hidden and the empty-state cell shown only when offers plus
            // unlock offers total zero.
            itemCount.text = inboxItemCount.ToString();
            itemCount.transform.parent.gameObject.SetActive(inboxItemCount > 0);
            noOfferCell.SetActive(inboxItemCount == 0);
        }

        private void StartPurchase(ExclusiveOfferItem exclusiveItem) {
            // The item's timeout starts before the purchase signal is dispatched; the payload
            // carries the user id, product id and campaign name.
            exclusiveItem.StartTimeout();
            DeveloperPayload devPayload = new DeveloperPayload();
            devPayload.userId = userModel.UserId;
            devPayload.productId = exclusiveItem.data.proxyProduct.Identifier;
            devPayload.campaignName = exclusiveItem.data.campaignType.ToString();
            startPurchaseProductSignal.Dispatch(devPayload);
        }

        private void OpenBuyCoinsView() {
            BuyCoinsView.PresentBuyCoinsView("InboxExclusiveOffer", false);
        }

        /// <summary>
        /// Only the first rewarded-ad offer is moved: it gets the video icon and goes to the end,
        /// e.g. [A, Ad, B] becomes [A, B, Ad].
        /// </summary>
        private void MoveRewardedAdOfferItemToEnd(List<ExclusiveOfferData> inboxData) {
            ExclusiveOfferData rewardedAdVideoOfferData = null;
            for(int i = 0; i < inboxData.Count; i++) {
                if(inboxData[i].campaignType == Campaign.Type.rewarded_ad_video) {
                    rewardedAdVideoOfferData = inboxData[i];
                    break;
                }
            }
            if (rewardedAdVideoOfferData != null) {
                rewardedAdVideoOfferData.icon = videoIconTexture;
                inboxData.Remove(rewardedAdVideoOfferData);
                inboxData.Add(rewardedAdVideoOfferData);
            }
        }
    }
}
