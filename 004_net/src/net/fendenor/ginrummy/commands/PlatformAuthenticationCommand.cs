/*
 * Chooses how platform account authentication starts for this build. iOS builds defer to vendor-ID
 * synchronization. Otherwise, an eligible account starts guest authentication at once on the
 * Amazon market or gets a confirmation popup on other Android builds, while an ineligible account
 * only produces a log line.
 */
using UnityEngine;

using strange.extensions.command.impl;

using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.signals;

using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.ginrummy.commands
{
    public class PlatformAuthenticationCommand : Command
    {
        [Inject]
        public VendorIdHelper VendorIdHelper { get; set; }

        [Inject]
        public UserModel UserModel { get; set; }

        [Inject]
        public IPeakLogger PeakLogger { get; set; }

        [Inject]
        public IPopupManager PopupManager { get; set; }

        [Inject]
        public AndroidThirdPartyAccount AndroidThirdPartyAccount { get; set; }

        [Inject]
        public StartGuestAuthenticationSignal StartGuestAuthenticationSignal { get; set; }

        public override void Execute() {
            if (BuildInfo.isIOS()) {
                VendorIdHelper.StartSynchronization();
                PeakLogger.I(string.Format("Google Play Authentication: {0}", "Authentication is handled by VendorID."));
                return;
            }

            if (AndroidThirdPartyAccount.IsEligible()) {
                // Amazon is checked before Android, so the popup branch only sees non-Amazon
                // Android builds. An eligible account on neither platform gets no action.
                if (BuildInfo.isAmazonMarket()) {
                    PeakLogger.I("Amazon Game Circle binding flow starting immediately!");
                    StartGuestAuthenticationSignal.Dispatch();
                } else if (BuildInfo.isAndroid()) {
                    PlatformLoginConfirmPopup profileWarningPopup = PopupManager.GetPlatformLoginConfirmPopup();
                    profileWarningPopup.Present();
                }
            } else if (DeviceIdManager.FromCache) {
                PeakLogger.I(string.Format("Google Play Authentication: {0}", "This account is already linked."));
            } else {
                PeakLogger.I(string.Format("Google Play Authentication: {0}", string.Format("User is not eligible for Google Play authentication. Parameters : isGuest: {0} - isAmazon: {1} - isAndroid: {2} - isEditor: {3}",
                    this.UserModel.user != null && this.UserModel.user.IsGuest, BuildInfo.isAmazonMarket(), BuildInfo.isAndroid(), BuildInfo.isUnityEditor())));
            }
        }
    }
}
