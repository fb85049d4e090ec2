/*
 * Loads store product details for the campaign of the injected type. If no campaign exists the
 * command fails at once, and a campaign that needs no product query completes as soon as Execute
 * returns. Otherwise the command is retained with a 30 timer while the billing helper queries the
 * campaign's product ids. The result callback or the timeout records success or failure. CleanUp
 * then unregisters the callback, stops the timer and releases the command.
 */
using System;
using BillingUnityLibraries;
using net.fendenor.gaminglib.command;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.campaign;
using UnityEngine;

namespace net.fendenor.ginrummy.campaign
{
    public class QueryCampaignCommand : AttributedCommand
    {
        [Inject]
        public Campaign.Type type { get; set; }

        [Inject]
        public CampaignModel campaignModel { get; set; }

		[Inject]
		public IBillingLibraryHelper billingHelper { get; set; }

        private Campaign campaign;
        public override void Execute()
        {
            campaign = campaignModel.GetCampaignByType(type);
            if (campaign == null) 
            {
                this.Fail();
                return;
            }

            if (!campaign.IsQueryBillingProductsNeeded())
            {
                return;
            }
            Retain();
            StartTimer(30);
            
            logger.I(String.Format("Campaign {0}: Query inventory for products.", campaign.Name));

            billingHelper.StartQueryInventory(campaign.ProductIds, OnQueryInventoryResult);
        }
        
        public void OnQueryInventoryResult(bool result, BillingProduct[] products)
        {
            if (result && products != null)
            {
                logger.I(String.Format("Campaign {0}: BillingLibrary inventory query is successful.", campaign.Name));
                campaign.SetBillingProducts(products);
            }
            else
            {
                logger.W(String.Format("Campaign {0}: BillingLibrary campaign query inventory failed.", campaign.Name));
                this.Fail();
            }

            // CleanUp runs on both outcomes and after any Fail, so a failure is recorded before
            // Release lets the command finish.
            CleanUp();
        }

        public override void CommandTimeouted()
        {
            logger.W(String.Format("Campaign {0}: Query inventory products timeouted.", campaign.Name));
            Fail();
            CleanUp();
        }

        private void CleanUp()
        {
            billingHelper.FinishQueryInventory(OnQueryInventoryResult);
            StopTimer();
            Release();
        }
    }
}
