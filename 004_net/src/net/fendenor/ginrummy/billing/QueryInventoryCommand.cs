/*
 * Loads the product catalogue in two steps: the payment service supplies the product lists and
 * campaign, then the billing library is queried for those ids. The service success callback fills
 * ProductModel, keeps the campaign and starts the inventory query. The inventory result stores the
 * store products and, for returning users, registers the campaign. queryInventoryResultSignal is
 * dispatched after each successful step, and both the inventory result and the timeout end in
 * CleanUp.
 */
namespace net.fendenor.ginrummy.billing
{
    using BillingUnityLibraries;
    using BillingUnityLibraries.callbacks;
    using gaminglib.command;
    using net.fendenor.ginrummy.campaign;
    using net.fendenor.ginrummy.signals;

    public class QueryInventoryCommand : AttributedCommand
    {
        /// <summary>
        /// Bridges the two callbacks: set from the service response and used only after a
        /// successful inventory query.
        /// </summary>
        private PaymentCampaign campaign;

        [Inject]
        public IBillingLibraryHelper billingHelper { get; set; }

        [Inject]
        public IPaymentServiceHelper paymentHelper { get; set; }

        [Inject]
        public ProductModel productModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public QueryInventoryResultSignal queryInventoryResultSignal { get; set; }

        [Inject]
        public CampaignModel campaignModel { get; set; }

        [Inject]
        public CheckCampaignSignal checkCampaignSignal { get; set; }

        public override void Execute()
        {
            Retain();
            StartTimer(30);
            logger.I("Request products from payment service.");
            // No failure callback is passed, so a failed product request ends only through
            // CommandTimeouted.
            paymentHelper.RequestPaymentProducts(userModel.UserId, OnSuccessfullyGetPaymentProducts, null);
        }

        public void OnSuccessfullyGetPaymentProducts(PaymentProductsResponse response)
        {
            logger.I("Products fetched successfully from payment service.");
            productModel.SetDefaultPaymentCoinProducts(response.products.defaults.coins.ToArray());
            productModel.SetDefaultPaymentGemProducts(response.products.defaults.gems.ToArray());
            productModel.SetDoubleCoinsProductDictionary(response.products.double_coins.coins.ToArray());

            // Coin ids fill the front of the array and gem ids follow; for example, 3 coin keys
            // and 2 gem keys give 5 slots, with gems at indexes 3 and 4. Double-coin ids are not
            // queried.
            string[] productIds = new string[productModel.DefaultCoinProducts.Keys.Count + productModel.DefaultGemProducts.Keys.Count];
            productModel.DefaultCoinProducts.Keys.CopyTo(productIds, 0);
            productModel.DefaultGemProducts.Keys.CopyTo(productIds, productModel.DefaultCoinProducts.Keys.Count);

            campaign = response.campaign;

            // First dispatch, with service products only; a second follows after a successful
            // store query.
            queryInventoryResultSignal.Dispatch();
            billingHelper.StartQueryInventory(productIds, OnQueryInventoryResult);
        }

        public void OnQueryInventoryResult(bool result, BillingProduct[] products)
        {
            if (result)
            {
                logger.I("BillingLibrary inventory query is successful.");
                productModel.SetBillingProducts(products);
                queryInventoryResultSignal.Dispatch();

                // Only users who are not new get the default campaign registered and checked.
                if (!userModel.isUserNewAmongAllPlatforms)
                {
                    campaignModel.AddOrUpdateCampaign(campaign, Campaign.Type.default_campaign);
                    checkCampaignSignal.Dispatch(Campaign.Type.default_campaign);
                }
            }
            else
            {
                logger.E("BillingLibrary query inventory failed.");
                Fail();
            }
            // Runs on both result branches, after Fail on the failure branch.
            CleanUp();
        }

        public override void CommandTimeouted()
        {
            logger.E("Query inventory products timeouted.");
            Fail();
            CleanUp();
        }

        /// <summary>
        /// Hands the callback back through FinishQueryInventory, stops the timer and releases the
        /// command retained in Execute.
        /// </summary>
        private void CleanUp()
        {
            billingHelper.FinishQueryInventory(OnQueryInventoryResult);
            StopTimer();
            Release();
        }
    }
}
