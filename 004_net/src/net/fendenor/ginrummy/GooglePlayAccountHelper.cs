using System;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.util;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Links a guest account to a Google Play account on Android builds outside the Amazon
    /// market. After the player declines the prompt, it is not offered again for
    /// MaxDaysBeforeAskingAgain days.
    /// </summary>
    public class GooglePlayAccountHelper : AndroidThirdPartyAccount
    {
        public const string CancelDatePrefsKey = "GooglePlayAuthCancelDate";
        private const int MaxDaysBeforeAskingAgain = 14;

        public override bool IsEligible()
        {
            return BuildInfo.isAndroid() && !BuildInfo.isAmazonMarket() && !BuildInfo.isUnityEditor()
                && UserModel.user != null && UserModel.user.IsGuest && !DeviceIdManager.FromCache
                && !HasUserRefusedBefore();
        }

        public override string GetPlatformType()
        {
            return "google";
        }

        public override AccountSelectionPopup.PlatformType GetPopupType()
        {
            return AccountSelectionPopup.PlatformType.Google;
        }

        public void SaveCancelDate()
        {
            PlayerPrefsUtil.SetDateTime(CancelDatePrefsKey, DateTime.Now);
        }

        private bool HasUserRefusedBefore()
        {
            if (!PlayerPrefs.HasKey(CancelDatePrefsKey))
            {
                return false;
            }
            return (DateTime.Now - PlayerPrefsUtil.GetDateTime(CancelDatePrefsKey)).TotalDays <= MaxDaysBeforeAskingAgain;
        }
    }
}
