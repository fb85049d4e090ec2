/*
 * Shows the campaign popup for the injected type and routes the user's response. Execute looks up
 * the campaign, clears its blocked flag, lowers the offer's session_limit and loads the popup URL
 * in a web-view popup. A popup cached for this type is reused when one is available. The popup
 * calls back to decide whether to appear (only on the lobby), to report that it was shown, and on
 * dismissal with an action URL. That URL may open the buy-coins view, start a purchase of the
 * first product or record a cancel. Every dismissal also files the offer in the inbox and
 * dispatches CampaignPopupDismissedSignal.
 */
using System;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;
using Wellezo.Dravalin.Services.Track;
using strange.extensions.command.impl;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.image;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.director;

namespace net.fendenor.ginrummy.campaign
{
    public class PresentCampaignCommand : Command
    {
        [Inject] public Campaign.Type type                      { get; set; }
        [Inject] public CampaignModel campaignModel             { get; set; }
        [Inject] public UserModel userModel                     { get; set; }
        [Inject] public IPeakLogger logger                      { get; set; }
        [Inject] public WebViewPopups webViewPopups             { get; set; }
        [Inject] public LoadingWidgetController loadingWidgetController    { get; set; }
        [Inject] public StartPurchaseProductSignal startPurchaseProductSignal { get; set; } 
        [Inject] public ProductModel productModel { get; set; }
        [Inject] public ExclusiveOfferAddedSignal exclusiveOfferAddedSignal { get; set; }
        [Inject] public IImageRepository imageRepository { get; set; }
        [Inject] public CampaignPopupDismissedSignal campaignPopupDismissedSignal { get; set; }
        [Inject] public IZTrackManager zTrackManager { get; set; }
        [Inject] public ZTrackHelper zTrackHelper { get; set; }

        private Campaign campaign;
        private IWebViewPopup popup;

        public override void Execute()
        {
            campaign = campaignModel.GetCampaignByType(type);
            if (campaign == null)
            {
                // With no campaign of this type in the model, the command fails without showing
                // anything.
                Fail();
                return;
            }

            // Reset here; ShouldPresentOnLoad sets it again if the page loads while the player is
            // outside the lobby.
            campaign.isPresentationBlocked = false;

            // Counted when presentation starts, before the page loads, so a popup held back
            // outside the lobby still uses up a session; e.g. a limit of 1 drops to 0 and
            // FetchCampaignCommand stops triggering this offer.
            UpdateSpecialOfferMetric();
            PresentPopup();
        }

        void PresentPopup()
        {
            IWebViewPopup cachedPopup = webViewPopups.GetPopupForType(type);
            // A cached popup is reused only while its GameObject still exists; in that case the
            // popup field stays null.
            if (cachedPopup != null && cachedPopup.GameObject != null)
            {
                cachedPopup.LoadAndConditionalDisplayUrl(
                                         campaign.PopupUrl,
                                         new ShouldPresentOnLoad(ShouldPresentOnLoad),
                                         DismissAction,
                                         PresentAction,
                                         true);
            }
            else
            {
                // A new popup is resolved from the injection binder and kept in the field, so it
                // can be cached if it cannot be shown now.
                popup = injectionBinder.GetInstance<IWebViewPopup>();
                popup.LoadAndConditionalDisplayUrl(
                                         campaign.PopupUrl,
                                         new ShouldPresentOnLoad(ShouldPresentOnLoad),
                                         DismissAction,
                                         PresentAction,
                                         true);
            }
        }

        bool ShouldPresentOnLoad()
        {
            // Presentation is allowed only when the top scene is the lobby.
            bool shouldPresent = GinCamera.GetTopScene().IsLobby();

            campaign.isPresentationBlocked = !shouldPresent;

            if (!shouldPresent && popup != null)
            {
                // Only a newly created popup is cached; a reused cached popup leaves popup null
                // and is not cached again.
                webViewPopups.CachePopup(type, popup);
            }

            return shouldPresent;
        }

        void DismissAction(string actionUrl)
        {
            // Runs on every dismissal, before the action URL is examined.
            AddOfferToInbox();

            // Markers are checked in order, so only the first match runs; a URL with none of them
            // sends no offer event.
            if (actionUrl.Contains("?openBuyCoins"))
            {
                BuyCoinsView.PresentBuyCoinsView("BuyCoinsButtonCampaignPopup", false);
                userModel.purchaseModel = new PurchaseModel("lobby", type.ToString(), "offer");
            }
            else if (actionUrl.Contains("?buyItem="))
            {
                StartPurchaseForProduct();
                SendOfferEvent("click");
                userModel.purchaseModel = new PurchaseModel("lobby", type.ToString(), "offer");
            }
            else if (actionUrl.Contains("?closePopup"))
            {
                SendOfferEvent("cancel");
            }

            campaignPopupDismissedSignal.Dispatch(type);
        }

        void PresentAction()
        { 
            SendOfferEvent("see");
        }

        void StartPurchaseForProduct()
        {
            // A campaign without a special product starts no purchase.
            if (campaign.HasNoSpecialProduct)
            {
                return;
            }
            
            loadingWidgetController.ShowLoadingWidget(20f, 0f);

            DeveloperPayload devPayload = new DeveloperPayload();
            devPayload.userId = userModel.UserId;
            // Only the campaign's first product is bought.
            devPayload.productId = campaign.Products[0].Identifier;
            devPayload.campaignName = type.ToString();

            startPurchaseProductSignal.Dispatch(devPayload);
        }

        void UpdateSpecialOfferMetric()
        {
            if (campaignModel.specialOffers == null)
            {
                return;
            }
            SpecialOffer specialOffer = campaignModel.specialOffers.GetSpecialOffer(type);
            if (specialOffer == null || specialOffer.rules == null)
            {
                return;
            }

            specialOffer.rules.session_limit--;
        }

        private void AddOfferToInbox()
        {
            ExclusiveOfferData offerData = new ExclusiveOfferData();

            if (campaign.HasNoSpecialProduct)
            {
                offerData.proxyProduct = null;
            }
            else
            {
                ProxyProduct product = campaign.Products[0];
                offerData.proxyProduct = product;
                // The coin image index comes from the product model's sort order for this chip
                // amount.
                offerData.coinImageIndex = productModel.GetProxyCoinProductSortOrderWithNeededChipAmount(product.AmountInLong);
            }

            // Expiry is creation time plus the countdown in seconds, e.g. a countdown of 86400
            // gives one day after creation.
            offerData.expirationDate = campaign.CreateTime.AddSeconds(campaign.Countdown);
            offerData.header = campaign.HeaderText;
            offerData.description = campaign.DescriptionText;
            offerData.buyButtonText = campaign.ButtonText;
            offerData.campaignType = type;

            // The icon is set on offerData when the image request succeeds, which may be after the
            // signal below is dispatched, so listeners may first see no icon.
            DownloadOfferIcon(campaign.IconUrl, offerData);

            exclusiveOfferAddedSignal.Dispatch(offerData);
        }

        private void DownloadOfferIcon(string iconUrl, ExclusiveOfferData offer)
        {
            ImageRequest imageRequest = new ImageRequest.Builder(iconUrl)
                                        .OnSuccess((Texture2D texture) =>
                                           {
                                               offer.icon = texture;
                                           })
                                       .Build();
            imageRepository.RequestImage(imageRequest);
        }

        void SendOfferEvent(string state)
        {
            // Offers without a product report an empty id and a price of 0.
            string specialOfferId = campaign.HasNoSpecialProduct ? string.Empty : campaign.Products[0].Identifier;
            long specialOfferPriceInChips = campaign.HasNoSpecialProduct ? 0 : campaign.Products[0].AmountInLong;
            Taxonomy taxonomy = new Taxonomy("lobby", state, type.ToString(), specialOfferId, zTrackHelper.GetUserChipGemLevel());
          
            // The chip price is cast to int for the tracking call.
            zTrackManager.SendOfferEvent((int) specialOfferPriceInChips, taxonomy);
        }
    }
}
