/*
 * Fetches the special-offer configuration from the server and turns it into campaign triggers. The
 * command resets cached popups, sends an authenticated GET and retains itself. On success it
 * stores the response in CampaignModel, pre-caches the close_buy_coins popup, registers the offer
 * products and queries the store inventory for them. Campaigns are checked only after a successful
 * inventory query. The command is released on each finishing path: HTTP error, no products, or
 * inventory result.
 */
using strange.extensions.command.impl;
using BillingUnityLibraries.callbacks;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using BillingUnityLibraries;
using System;
using UnityEngine;

namespace net.fendenor.ginrummy.campaign
{
    public class QuerySpecialOffersCommand : AttributedCommand
    {
        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public ProductModel productModel { get; set; }

        [Inject]
        public IHttpClient httpClient { get; set; }

        [Inject]
        public CampaignModel campaignModel { get; set; }

        [Inject]
        public CheckCampaignSignal checkCampaignSignal { get; set; }

        [Inject]
        public WebViewPopups webViewPopups { get; set; }

        [Inject]
        public IBillingLibraryHelper billingHelper { get; set; }

        public override void Execute()
        {
            // All cached popups are destroyed before the request is sent, so a failed request
            // leaves none cached.
            webViewPopups.Reset();

            HttpRequest request = new HttpRequest.PeakBuilder(appModel.SpecialOfferUrl, RequestMethod.GET)
                .AddHeader("token", appModel.web_token)
                .EnableLog()
                .Build();

            httpClient.Send(request, HttpSuccess, HttpError);

            // Retain keeps the command alive across the asynchronous request until a Release
            // below.
            this.Retain();
        }

        private void HttpSuccess(HttpResponse response)
        {
            SpecialOfferResponse specialOfferResponse = JsonUtility.FromJson<SpecialOfferResponse>(response.Text);
            // The response is kept in CampaignModel so later checks, such as CheckChipLost and
            // CheckCampaigns, can read it.
            campaignModel.specialOffers = specialOfferResponse;

            CacheCampaignPopups(specialOfferResponse);

            productModel.SetOfferPaymentProducts(specialOfferResponse.data.all_products);
            QueryOfferItems(specialOfferResponse.data.all_products);
        }

        private void CacheCampaignPopups(SpecialOfferResponse specialOffers)
        {
            SpecialOffer closeBuyCoinsOffer = specialOffers.GetSpecialOffer(Campaign.Type.close_buy_coins);

            // Only close_buy_coins gets its popup loaded ahead of time, and only when its offer
            // has a popup URL.
            if (closeBuyCoinsOffer != null && closeBuyCoinsOffer.IsValid)
            {
                webViewPopups.CachePopup(Campaign.Type.close_buy_coins, closeBuyCoinsOffer.popup_url);
            }
        }

        private void QueryOfferItems(PaymentProduct[] offerItems)
        {
            // A missing or empty product list releases the command at once without querying the
            // store, so no campaign checks run.
            if (offerItems == null || offerItems.Length == 0)
            {
                this.Release();
            }
            else
            {
                string[] productIds = new string[offerItems.Length];

                for (int i = 0; i < offerItems.Length; i++)
                {
                    productIds[i] = offerItems[i].store_id;
                }

                billingHelper.StartQueryInventory(productIds, OnQueryInventoryResult);
            }
        }

        private void OnQueryInventoryResult(bool result, BillingUnityLibraries.BillingProduct[] products)
        {
            // Campaigns are checked only when the store query succeeded with products. Otherwise
            // the offers are stored, but nothing is dispatched.
            if (result && products != null)
            {
                productModel.SetBillingProducts(products);

                CheckCampaigns(campaignModel.specialOffers);
            }

            // Finishes the inventory query with the same callback before the command is released.
            billingHelper.FinishQueryInventory(OnQueryInventoryResult);
            this.Release();
        }

        private void HttpError(HttpError error)
        {
            // An HTTP error is only logged; no campaigns are checked.
            logger.I("Speacial Offer Error: " + error.Text);
            this.Release();
        }

        private void CheckCampaigns(SpecialOfferResponse specialOffers)
        {
            if (specialOffers == null)
            {
                return;
            }

            CheckActiveCampaigns(specialOffers);

            // These types may be queued for the lobby. chip_offer and close_buy_coins are checked
            // as active offers but never queued here.
            Campaign.Type[] campaignTypes = new Campaign.Type[]
            {
                Campaign.Type.birthday,
                Campaign.Type.first_time_purchase,
                Campaign.Type.double_daily_bonus,
                Campaign.Type.second_purchase,
                Campaign.Type.private_table
            };

            CheckCampaignsToTriggerOnLogin(specialOffers, campaignTypes);
        }

        private void CheckActiveCampaigns(SpecialOfferResponse specialOffers)
        {
            // Each type whose active entry has a positive countdown is dispatched once, in this
            // order; types without an active entry are skipped.
            CheckActiveCampaign(specialOffers, Campaign.Type.birthday);
            CheckActiveCampaign(specialOffers, Campaign.Type.chip_offer);
            CheckActiveCampaign(specialOffers, Campaign.Type.close_buy_coins);
            CheckActiveCampaign(specialOffers, Campaign.Type.first_time_purchase);
            CheckActiveCampaign(specialOffers, Campaign.Type.double_daily_bonus);
            CheckActiveCampaign(specialOffers, Campaign.Type.second_purchase);
            CheckActiveCampaign(specialOffers, Campaign.Type.private_table);
        }

        private void CheckActiveCampaign(SpecialOfferResponse specialOffers, Campaign.Type campaignType)
        {
            ActiveSpecialOffer activeSpecialOffer = specialOffers.GetActiveSpecialOffer(campaignType);

            if (activeSpecialOffer != null && activeSpecialOffer.IsValid)
            {
                checkCampaignSignal.Dispatch(campaignType);
            }
        }

        /// <summary>
        /// Queues each listed type whose offer has a popup URL but no campaign yet, stores the
        /// queue in CampaignModel and dispatches its first type now. Example: if both the birthday
        /// and second_purchase offers are valid but only second_purchase has a campaign, only
        /// birthday is queued and dispatched.
        /// </summary>
        private void CheckCampaignsToTriggerOnLogin(SpecialOfferResponse specialOffers, Campaign.Type[] campaignTypes)
        {
            System.Collections.Generic.List<Campaign.Type> campaignTypesToTrigger = new System.Collections.Generic.List<Campaign.Type>();

            for (int i = 0; i < campaignTypes.Length; i++)
            {
                Campaign.Type campaignType = campaignTypes[i];
                SpecialOffer offer = specialOffers.GetSpecialOffer(campaignType);

                if (offer != null && offer.IsValid)
                {
                    if (campaignModel.GetCampaignByType(campaignType) == null)
                    {
                        campaignTypesToTrigger.Add(campaignType);
                    }
                }
            }

            campaignModel.SetCampaignsToTriggerOnLobby(campaignTypesToTrigger);

            // The first type is dispatched here and also stays queued.
            // CampaignModel.CheckForCampaignsToTriggerOnLobby dispatches it again later unless a
            // campaign of that type has been added.
            if (campaignTypesToTrigger.Count > 0)
            {
                checkCampaignSignal.Dispatch(campaignTypesToTrigger[0]);
            }
        }
    }
}
