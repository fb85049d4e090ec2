/*
 * Four booleans about offers and paid status; IBuyCoinsTemplate.SetupView takes them.
 */
namespace net.fendenor.ginrummy.billing.templates
{
    public struct CampaignFlags
    {
        public bool hasDefaultCampaign;
        public bool hasDoubleCoinsOffer;
        public bool hasPrivateTableOffer;
        public bool isPaidUser;
    }
}
