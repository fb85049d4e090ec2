/*
 * Decides whether a special-offer campaign of the injected type can be shown and, when none is
 * active, asks the server to trigger one. Execute checks in order: the default type is ignored and
 * a missing offer list fails. A valid stored active offer is added straight to the campaign model.
 * Any existing campaign, an exhausted session limit or a request already in flight fails; only
 * then is a POST sent. Each failure dispatches CampaignCheckFailedSignal with the type before
 * calling Fail. While the request runs, OngoingCampaignRequest is set and the command is retained
 * for its callbacks.
 */
using System;
using UnityEngine;
using strange.extensions.command.impl;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.analytics;
using net.fendenor.gaminglib.command;
using net.fendenor.gaminglib.http;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy.campaign
{
    public class FetchCampaignCommand : AttributedCommand
    {
        [Inject] public Campaign.Type campaignType             { get; set; }
        [Inject] public AppModel appModel                       { get; set; }
        [Inject] public IHttpClient httpClient                  { get; set; }
        [Inject] public CampaignModel campaignModel             { get; set; }
        [Inject] public IAnalyticsService analyticsService       { get; set; }
        [Inject] public UserModel userModel                     { get; set; }
        [Inject] public CampaignCheckFailedSignal campaignCheckFailedSignal                 { get; set; }

        [Serializable]
        class TriggerParams
        {
            /// <summary>
            /// Serialized by JsonUtility into the params form field, e.g. {"current_chips":1500}.
            /// </summary>
            public long current_chips;
        }

        public override void Execute()
        {
            if (campaignType == Campaign.Type.default_campaign)
            {
                // Returns without dispatching the failure signal or calling Fail.
                return;
            }

            if (campaignModel.specialOffers == null)
            {
                campaignCheckFailedSignal.Dispatch(campaignType);
                this.Fail();
                return;
            }

            // A valid active offer with no campaign of this type is added without a server call,
            // then invalidated so it is used only once.
            var shouldPresent = CheckAndDisplayActiveOffer();
            if(shouldPresent)
            {
                return;
            }

            // When the model reports any campaign, no new trigger is sent; this runs after the
            // stored active offer check, which can still add one.
            if (campaignModel.IsThereAnyCampaign)
            {
                campaignCheckFailedSignal.Dispatch(campaignType);
                this.Fail();
                return;
            }

            // Requires a valid offer definition whose session_limit is above zero;
            // PresentCampaignCommand lowers that limit on each presentation.
            if (!ShouldShowSpecialOffer())
            {
                campaignCheckFailedSignal.Dispatch(campaignType);
                this.Fail();
                return;
            }

            // Stops a second trigger while one request is still waiting for a response.
            if (campaignModel.OngoingCampaignRequest)
            {
                campaignCheckFailedSignal.Dispatch(campaignType);
                this.Fail();
                return;
            }

            SendCampaignTrigger();
        }

        private void SendCampaignTrigger()
        {
            // This path logs and returns without dispatching the failure signal or calling Fail.
            if (userModel.user == null)
            {
                logger.E("Failed to send trigger, user is null.");
                return;
            }
            TriggerParams param = new TriggerParams();
            param.current_chips = userModel.user.chips;

            HttpRequest triggerRequest = new HttpRequest.PeakBuilder(appModel.SpecialOfferTriggerUrl, RequestMethod.POST)
                                         .AddHeader("token", appModel.web_token)
                                         .AddFormField("offer_name", campaignType.ToString())
                                         .AddFormField("params", JsonUtility.ToJson(param))
                                         .EnableLog()
                                         .Build();
            httpClient.Send(triggerRequest, new SuccessCallback(HttpSuccess), new ErrorCallback(HttpError));

            campaignModel.OngoingCampaignRequest = true;
            // Retain keeps the command alive after Execute returns, until a callback calls Release
            // or Fail.
            Retain();
        }

        private void HttpSuccess(HttpResponse response)
        {
            // Cleared on success here and on error in HttpError, so later commands are not
            // blocked.
            campaignModel.OngoingCampaignRequest = false;

            SpecialOfferTriggerResponse triggerResponse = JsonUtility.FromJson<SpecialOfferTriggerResponse>(response.Text);
            // On success the returned active offer becomes a campaign; a rejected trigger
            // invalidates the stored offer definition for this type and fails.
            if (triggerResponse.success)
            {
                AddCampaign(triggerResponse.data);
                Release();
            }
            else
            {
                InvalidateSpeciaOffer();
                campaignCheckFailedSignal.Dispatch(campaignType);
                logger.W("Speacial Offer Trigger Error: " + response.Text);
                this.Fail();
            }
        }

        private void HttpError(HttpError error)
        {
            campaignCheckFailedSignal.Dispatch(campaignType);
            campaignModel.OngoingCampaignRequest = false;
            logger.W("Speacial Offer Trigger Error: " + error.Text);
            this.Fail();            
        }

        private void InvalidateSpeciaOffer()
        {
            SpecialOffer specialOffer = campaignModel.specialOffers.GetSpecialOffer(campaignType);
            if (specialOffer != null)
            {
                specialOffer.Invalidate();
            }
        }

        private bool CheckAndDisplayActiveOffer()
        {
            ActiveSpecialOffer activeSpecialOffer = campaignModel.specialOffers.GetActiveSpecialOffer(campaignType);
            // Rejected when the offer is missing or invalid, or when a campaign of this type
            // already exists.
            if (activeSpecialOffer == null || !activeSpecialOffer.IsValid || campaignModel.GetCampaignByType(campaignType) != null)
            {
                return false;
            }

            AddCampaign(activeSpecialOffer);
            activeSpecialOffer.Invalidate();
            return true;
        }

        private bool ShouldShowSpecialOffer()
        {
            SpecialOffer specialOffer = campaignModel.specialOffers.GetSpecialOffer(campaignType);
            if (specialOffer != null && specialOffer.IsValid && specialOffer.rules.session_limit > 0)
            {
                return true;
            }
            return false;
        }

        private void AddCampaign(ActiveSpecialOffer activeSpecialOffer)
        {            
            // Pairs the stored offer definition for this type with the active offer and passes
            // both to the model.
            SpecialOffer specialOffer = campaignModel.specialOffers.GetSpecialOffer(campaignType);
            campaignModel.AddOrUpdateCampaign(specialOffer, activeSpecialOffer, campaignType);
        }
    }
}
