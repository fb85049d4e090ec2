/*
 * Amazon-market variant of the third-party account: it reports the "amazon" platform tag and the
 * Amazon popup type. It is eligible only outside the editor, for a loaded guest user, and only
 * when DeviceIdManager.FromCache is false.
 */
using net.fendenor.gaminglib.build;
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy
{
    /**
     * Class to manage Amazon account
     */
    public class AmazonGameCircleAccount : AndroidThirdPartyAccount
    {
        public override bool IsEligible()
        {
            return BuildInfo.isAmazonMarket() && !BuildInfo.isUnityEditor() && UserModel.user != null && UserModel.user.IsGuest && !DeviceIdManager.FromCache;
        }

        public override string GetPlatformType()
        {
            return "amazon";
        }

        public override AccountSelectionPopup.PlatformType GetPopupType()
        {
            return AccountSelectionPopup.PlatformType.Amazon;
        }
    }
}
