/*
 * Logs, then asks the billing helper to start retrying purchases already made; the command holds
 * no state and does not retain itself.
 */
namespace net.fendenor.ginrummy.billing
{
    using strange.extensions.command.impl;

    public class RetryPurchasedProductsCommand : Command
    {
        [Inject]
        public gaminglib.logger.IPeakLogger logger { get; set; }

        [Inject]
        public IBillingLibraryHelper billingHelper { get; set; }

        public override void Execute()
        {
            logger.I("Start retry of already purchased products.");
            billingHelper.StartRetry();
        }
    }
}
