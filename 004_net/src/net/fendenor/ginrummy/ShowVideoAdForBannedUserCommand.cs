/*
 * Handles a login that ended in a user ban or a forced update, and then always fails the login.
 * When ads are enabled and the matching model flag allows it, an interstitial is tried under the
 * "banned" or "force_update" placement. Each attempt gets a fresh GUID, so its trigger, loaded and
 * not-loaded tracking events share one ID. The ad is shown only if it is already loaded; otherwise
 * only the not-loaded event is tracked. The failure signal carries the given error type and the
 * ban data.
 */
using System;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.command.impl;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy
{
    public class ShowVideoAdForBannedUserCommand : Command
    {
        /// <summary>
        /// PlayerPrefs key that the force-update branch requires; LoginDataCommand deletes it after
        /// a successful login.
        /// </summary>
        public const string forceUpdateReceivedOnce = "forceUpdateReceivedOnce";
        
        [Inject]
        public LoginType loginType { get; set; }

        [Inject]
        public int errorType { get; set; }

        [Inject]
        public UserBan userBan { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public RewardedAdManager rewardedAdManager { get; set; }

        [Inject]
        public LoginFailedSignal loginFailedSignal { get; set; }

        [Inject]
        public VideoAdModel videoAdModel { get; set; }

        [Inject]
        public ZTrackHelper zTrackHelper { get; set; }

        [Inject]
        public IZTrackManager zTrackManager { get; set; }

        public override void Execute()
        {
            // The banned ad is skipped when the Facebook login started automatically.
            if (RewardedAdManager.IsAdEnabled && errorType == (int)Error.Type.USER_BAN && videoAdModel.showBannedUserAd && !appModel.facebookLoginStartedAutomatically)
            {
                string adId = Guid.NewGuid().ToString();
                string placement = "banned";
                zTrackHelper.SendAdInterstitialEvent("ad_trigger", placement, adId);
                // The performance events use ad_trigger, then ad_start at the point where the
                // interstitial events record ad_loaded.
                SendAdPerformanceInterstitialEvent(placement, "ad_trigger");
                if (rewardedAdManager.IsLoaded(placement))
                {
                    zTrackHelper.SendAdInterstitialEvent("ad_loaded", placement, adId);
                    SendAdPerformanceInterstitialEvent(placement, "ad_start");
                    RewardedAdManager.ShowRequest showRequest = new RewardedAdManager.ShowRequest
                    {
                        placement = placement,
                        adId = adId,
                        adType = "interstitial"
                    };
                    rewardedAdManager.ShowAd(showRequest);
                }
                else
                {
                    zTrackHelper.SendAdInterstitialEvent("ad_not_loaded", placement, adId);
                }
            }
            else if (RewardedAdManager.IsAdEnabled && errorType == (int)Error.Type.FORCE_UPDATE && videoAdModel.showForceUpdateAd && PlayerPrefs.HasKey(forceUpdateReceivedOnce))
            {
                string adId = Guid.NewGuid().ToString();
                string placement = "force_update";
                zTrackHelper.SendAdInterstitialEvent("ad_trigger", placement, adId);
                SendAdPerformanceInterstitialEvent(placement, "ad_trigger");
                if (rewardedAdManager.IsLoaded(placement))
                {
                    zTrackHelper.SendAdInterstitialEvent("ad_loaded", placement, adId);
                    SendAdPerformanceInterstitialEvent(placement, "ad_start");
                    RewardedAdManager.ShowRequest showRequest = new RewardedAdManager.ShowRequest
                    {
                        placement = placement,
                        adId = adId,
                        adType = "interstitial"
                    };
                    rewardedAdManager.ShowAd(showRequest);
                }
                else
                {
                    zTrackHelper.SendAdInterstitialEvent("ad_not_loaded", placement, adId);
                }
            }
            // This runs after either branch or neither, so an ad never stops the login from being
            // reported as failed.
            LoginFailed();
        }

        private void SendAdPerformanceInterstitialEvent(string placement, string state)
        {
            // The ad type goes first and the state fourth, with the chip/gem/level summary last.
            Taxonomy taxonomy = new Taxonomy("interstitial", placement, string.Empty, state, zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendAdPerformanceEvent(taxonomy, string.Empty);
        }

        private void LoginFailed()
        {
            appModel.loginStatus = LoginState.NOT_LOGGED_IN;
            // One message covers both ban and force update, so the error type is what tells them
            // apart.
            loginFailedSignal.Dispatch(loginType, new Error(errorType, "Permenantly banned user or force update enabled.", userBan));
        }
    }
}
