/*
 * Central store of purchase campaigns, with at most one per campaign type, plus the queue of offer
 * types still waiting to be shown on the lobby. The AddOrUpdateCampaign overloads replace any
 * entry of the same type and drop that type from the lobby queue. Signal listeners added after
 * injection react to purchases. A verified purchase reports the offer to the server and removes
 * its campaign. A user-cancelled purchase asks for the close_buy_coins campaign. An expired
 * exclusive offer removes its campaign.
 */
using System;
using System.Collections.Generic;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.campaign
{
    public class CampaignModel
    {
        [Inject]
        public ProductModel productModel { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public CheckCampaignSignal checkCampaignSignal { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public PurchaseFailedSignal purchaseFailedSignal { get; set; }

        [Inject]
        public StartVerifyPurchasedProductSignal startVerifyPurchasedProductSignal { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public ExclusiveOfferExpiredSignal exclusiveOfferExpiredSignal { get; set; }

        [Inject]
        public PresentBlockedCampaignSignal presentBlockedCampaignSignal { get; set; }

        [Inject]
        public WebViewPopups webViewPopups { get; set; }

        /// <summary>
        /// Holds the last special-offer response, set by QuerySpecialOffersCommand; CheckChipLost
        /// does nothing while it is null.
        /// </summary>
        public SpecialOfferResponse specialOffers;

        private Dictionary<Campaign.Type, Campaign> campaigns = new Dictionary<Campaign.Type, Campaign>();
        /// <summary>
        /// Lists the types whose offers were valid but had no campaign when queried; entries drop
        /// out as matching campaigns are added.
        /// </summary>
        private List<Campaign.Type> campaignsToTriggerOnLobby = new List<Campaign.Type>();

        /// <summary>
        /// Listeners are added only here, after injection, so the model reacts to the signals only
        /// once the injector has built it.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            purchaseFailedSignal.AddListener(OnPurchaseFailed);
            startVerifyPurchasedProductSignal.AddListener(OnStartVerifyPurchasedProduct);
            exclusiveOfferExpiredSignal.AddListener(OnExclusiveOfferExpired);
        }

        public bool IsThereAnyCampaign
        {
            get { return campaigns.Count > 0; }
        }

        public bool IsDefaultCampaignActive
        {
            get { return GetCampaignByType(Campaign.Type.default_campaign) != null; }
        }

        public bool OngoingCampaignRequest { get; set; }

        public void AddOrUpdateCampaign(PaymentCampaign paymentCampaign, Campaign.Type type)
        {
            // An invalid campaign is ignored outright, and any existing entry for the type stays
            // untouched.
            if (paymentCampaign == null || !paymentCampaign.IsValid())
            {
                return;
            }

            Campaign campaign = new Campaign(paymentCampaign);
            // The campaign is stored before its products are added. Because Campaign is a
            // reference type, the later Products.Add calls change the stored entry.
            campaigns[type] = campaign;

            if (paymentCampaign.products_popup != null && paymentCampaign.products_popup.Count > 0)
            {
                foreach (var item in paymentCampaign.products_popup)
                {
                    // Ids with no matching proxy product are skipped silently, so a campaign can
                    // end up with fewer products or none.
                    var product = productModel.GetProxyCoinProductWithId(item);

                    if (product != null)
                    {
                        campaign.Products.Add(product);
                    }
                }
            }
            
            NewCampaignCreated(type);
        }

        public void AddOrUpdateCampaign(SpecialOffer offer, ActiveSpecialOffer activeOffer, Campaign.Type type)
        {
            if (offer == null || !offer.IsValid)
            {
                return;
            }

            // The Campaign constructor reads activeOffer.countdown, so a null activeOffer throws
            // here even when the offer is valid.
            Campaign campaign = new Campaign(offer, activeOffer, type);
            campaigns[type] = campaign;

            ProxyProduct product = productModel.GetProxyCoinProductWithId(activeOffer.ProductId);

            if (product != null)
            {
                campaign.Products.Add(product);
            }

            NewCampaignCreated(type);
        }

        public void AddOrUpdateCampaign(Campaign campaign, Campaign.Type type)
        {
            if (campaign == null)
            {
                return;
            }

            campaigns[type] = campaign;
            NewCampaignCreated(type);
        }

        public Campaign GetCampaignByType(Campaign.Type type)
        {
            Campaign campaign = null;
            campaigns.TryGetValue(type, out campaign);

            // A missing type is logged at info level and returned as null; IsDefaultCampaignActive
            // relies on that null.
            if (campaign == null)
            {
                logger.I(String.Format("No campaign for this type: {0}", type));
            }

            return campaign;
        }

        /// <summary>
        /// Returns the name of the first campaign without products, in dictionary enumeration
        /// order, or null if every campaign has products. That order is not guaranteed, so when
        /// several campaigns qualify, the one chosen is not defined.
        /// </summary>
        public string GetCurrentCampaignName()
        {
            foreach (var item in campaigns)
            {
                if (item.Value.HasNoSpecialProduct)
                {
                    return item.Key.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Looks only at blocked campaigns. Those whose CreateTime plus Countdown has passed are
        /// removed along with their cached popup; the rest are dispatched again for presentation.
        /// Example: a campaign created at t with Countdown 600 is dispatched if checked at t+300 s
        /// and removed if checked at t+660 s.
        /// </summary>
        public void CheckForBlockedCampaign()
        {
            List<Campaign.Type> removeQueue = null;

            foreach (var item in campaigns)
            {
                if (item.Value.isPresentationBlocked)
                {
                    DateTime campaignEndTime = item.Value.CreateTime.AddSeconds(item.Value.Countdown);

                    if (DateTime.Now >= campaignEndTime)
                    {
                        // Removals are queued and applied after the loop because the dictionary
                        // cannot change during enumeration. The list is created only when needed.
                        if (removeQueue == null)
                        {
                            removeQueue = new List<Campaign.Type>();
                        }

                        removeQueue.Add(item.Key);
                    }
                    else
                    {
                        presentBlockedCampaignSignal.Dispatch(item.Key);
                    }
                }
            }

            if (removeQueue != null)
            {
                foreach (var type in removeQueue)
                {
                    RemoveCampaign(type);
                    webViewPopups.RemoveFromCache(type);
                }
            }
        }

        /// <summary>
        /// Clears the campaigns and the lobby queue, but leaves specialOffers and
        /// OngoingCampaignRequest as they are.
        /// </summary>
        public void Reset()
        {
            this.campaigns.Clear();
            this.campaignsToTriggerOnLobby.Clear();
        }

        public void CheckChipLost()
        {
            if (specialOffers == null)
            {
                return;
            }

            SpecialOffer chipOffer = specialOffers.GetSpecialOffer(Campaign.Type.chip_offer);

            // Dispatches chip_offer only when the offer is valid and the chips are strictly below
            // its threshold. For example, with threshold 500, 499 chips triggers and 500 does not.
            if (chipOffer != null && chipOffer.IsValid && userModel.user.chips < chipOffer.rules.threshold)
            {
                checkCampaignSignal.Dispatch(Campaign.Type.chip_offer);
            }
        }

        public void SetCampaignsToTriggerOnLobby(List<Campaign.Type> campaignTypes)
        {
            // Keeps the caller's list itself rather than a copy, so NewCampaignCreated removes
            // entries from the list the caller passed in.
            campaignsToTriggerOnLobby = campaignTypes;
        }

        public void CheckForCampaignsToTriggerOnLobby()
        {
            // Only the first queued type is dispatched; it leaves the queue once a campaign of
            // that type is added.
            if (campaignsToTriggerOnLobby.Count > 0)
            {
                checkCampaignSignal.Dispatch(campaignsToTriggerOnLobby[0]);
            }
        }

        private void NewCampaignCreated(Campaign.Type type)
        {
            campaignsToTriggerOnLobby.Remove(type);
        }

        private void RemoveCampaign(Campaign.Type type)
        {
            campaigns.Remove(type);
        }

        private void SendOfferPurchased(string campaignName)
        {
            // default_campaign, none and not_enough_coins_for_next_bet are never reported. Every
            // other name is posted to the purchase URL.
            if (string.Equals(campaignName, Campaign.Type.default_campaign.ToString())
                || string.Equals(campaignName, Campaign.Type.none.ToString())
                || string.Equals(campaignName, Campaign.Type.not_enough_coins_for_next_bet.ToString()))
            {
                return;
            }

            HttpRequest request = new HttpRequest.PeakBuilder(appModel.SpecialOfferPurchaseUrl, RequestMethod.POST)
                .AddHeader("token", appModel.web_token)
                .AddFormField("offer_name", campaignName)
                .EnableLog()
                .Build();

            // No callbacks are passed, so nothing here reacts to the server's reply.
            httpClient.Send(request, null, null);
        }

        private void RemoveBoughtCampaign(string campaignName)
        {
            Campaign.Type type = Campaign.GetCampaignType(campaignName);

            // The default campaign survives a purchase. An unknown name maps to none, and removing
            // an absent key from a Dictionary just returns false.
            if (type == Campaign.Type.default_campaign)
            {
                return;
            }

            RemoveCampaign(type);
        }

        private void OnStartVerifyPurchasedProduct(PaymentVerificationRequest request)
        {
            if (request == null || request.payload == null || string.IsNullOrEmpty(request.payload.campaignName))
            {
                return;
            }

            // The offer is reported before the campaign is removed; both steps use the campaign
            // name carried in the purchase payload.
            SendOfferPurchased(request.payload.campaignName);
            RemoveBoughtCampaign(request.payload.campaignName);
        }

        private void OnPurchaseFailed(BillingUnityLibraries.helpers.ErrorCode errorCode)
        {
            // Only a user cancellation triggers the close_buy_coins offer; other error codes are
            // ignored.
            if (errorCode == BillingUnityLibraries.helpers.ErrorCode.UserCancelled)
            {
                checkCampaignSignal.Dispatch(Campaign.Type.close_buy_coins);
            }
        }

        private void OnExclusiveOfferExpired(Campaign.Type campaignType)
        {
            // Removes only the campaign. Unlike CheckForBlockedCampaign, this leaves its cached
            // popup in WebViewPopups.
            RemoveCampaign(campaignType);
        }
    }
}
