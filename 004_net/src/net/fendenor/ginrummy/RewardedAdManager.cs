/*
 * Runs rewarded video ads through the MoPub SDK and reports their outcome to the game.
 * InitializeAdManager subscribes to SDK events and starts the SDK. The SDK-initialized event
 * requests the first ad, and every close, failure to play or expiry requests the next one. ShowAd
 * stores the caller's ShowRequest in shared state, mutes audio and plays the ad. The reward event
 * sets a flag that the close handler reads to dispatch a completed or a closed signal and to send
 * analytics. Load failures retry on a 15-second timer, up to a limit.
 */
using MovementEffects;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Wellezo.Core.Platform;
using AppPlatform = Wellezo.Core.Platform.Platform;
using Wellezo.GinRummyPlus.Analytics;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy
{
    public class RewardedAdManager
    {
        /// <summary>
        /// Ads are on for every iOS build and for Android builds outside the Amazon market; when
        /// false, InitializeAdManager returns before any subscription.
        /// </summary>
        public static bool IsAdEnabled = BuildInfo.isIOS() || !BuildInfo.isAmazonMarket();

        public const string dailyBonusService = "daily_bonus";
        public const string lobbyButtonService = "lobby_button";
        public const string dailyWinService = "lobby_after_win";
        public const string insufficientChipsService = "lobby_after_lost_chips";
        public const string levelUpService = "level_up";

        private const string androidPhoneKey = "ANDROID_PHONE_AD_UNIT_ID";
        private const string androidTabletKey = "ANDROID_TABLET_AD_UNIT_ID";
        private const string iosPhoneKey = "IOS_PHONE_AD_UNIT_ID";
        private const string iosTabletKey = "IOS_TABLET_AD_UNIT_ID";

        private ShowRequest showRequest;

        private int reloadTryCount;
        private CoroutineHandle delayedReload;
        private bool rewardReceived;

        /// <summary>
        /// iOS picks by the reported form factor, while Android treats a physical screen size of
        /// 7.9 or more as a tablet. The chosen constant string is what gets passed to the SDK as
        /// the unit id.
        /// </summary>
        private readonly string adUnitId = DeviceInfo.Platform == AppPlatform.iOS
            ? (DeviceInfo.FormFactor == FormFactor.Tablet ? iosTabletKey : iosPhoneKey)
            : (ViewUtil.GetPhysicalScreenSize() >= 7.9f ? androidTabletKey : androidPhoneKey);

        [Inject] public IPeakLogger logger { get; set; }

        [Inject] public RewardedAdClosedSignal RewardedAdClosedSignal { get; set; }

        [Inject] public RewardedAdCompletedSignal RewardedAdCompletedSignal { get; set; }

        [Inject] public RewardedAdChipsClaimed rewardedAdChipsClaimed { get; set; }

        [Inject] public IAudioManager audioManager { get; set; }

        [Inject] public SettingsModel settingsModel { get; set; }

        [Inject] public AppModel appModel { get; set; }

        [Inject] public INotificationManager notificationManager { get; set; }

        [Inject] public LoadingWidgetController loadingWidget { get; set; }

        [Inject]
        public IZTrackManager zTrackManager {get;set;}

        [Inject]
        public ZTrackHelper zTrackHelper {get;set;}

        [Inject] public WellezoModel wellezoModel { get; set; }

        /// <summary>
        /// The chips-claimed signal is wired once after injection, so reward notifications and
        /// analytics follow the request stored by the latest ShowAd.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            rewardedAdChipsClaimed.AddListener(OnRewardReceived);
        }

        /// <summary>
        /// Handlers are attached before InitializeSdk so the SDK-initialized event, which triggers
        /// the first ad request, is not missed.
        /// </summary>
        public void InitializeAdManager()
        {
            if(!IsAdEnabled)
            {
                return;
            }
            
            logger.I("Initialize RewardedAd");
            MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
            MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
            MoPubManager.OnRewardedVideoExpiredEvent += OnRewardedVideoExpiredEvent;
            MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
            MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
            MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
            MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;

            var sdkConfig = new MoPubBase.SdkConfiguration
            {
                AdUnitId = adUnitId,
                NetworksToInit = new []
                {
                    MoPubBase.RewardedNetwork.Unity,
                    MoPubBase.RewardedNetwork.Facebook,
                    MoPubBase.RewardedNetwork.IronSource,
                    MoPubBase.RewardedNetwork.AdMob,
                    MoPubBase.RewardedNetwork.Tapjoy
                }
            };

            MoPubAndroid.InitializeSdk(sdkConfig);
            MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(new []{adUnitId});
        }

        /// <summary>
        /// Any exception from the SDK is treated as no ad available rather than propagated.
        /// </summary>
        public bool IsLoaded(string placement)
        {
            try
            {
                if (MoPubAndroid.IsSdkInitialized)
                {
                    return MoPubAndroid.HasRewardedVideo(adUnitId);
                }
                else
                {
                    logger.I("RewardedAd Is Not Initialized");
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns silently when the SDK is not ready or no ad is loaded, so callers get no close
        /// or complete signal in that case.
        /// </summary>
        public void ShowAd(ShowRequest request)
        {
            if (!MoPubAndroid.IsSdkInitialized)
            {
                logger.I("RewardedAd Is Not Initialized");
                return;
            }

            if(!IsLoaded(request.placement))
            {
                return;
            }
            
            logger.I($"Showing RewardedAd {request.placement}");
            loadingWidget.ShowLoadingWidget(5f, 0.3f);

            // The request is stored before the show call because GetCustomData and the later close
            // and reward handlers all read it.
            showRequest = request;

            // Clearing the flag keeps a reward from an earlier ad from marking this one as
            // completed.
            rewardReceived = false;
            // Audio stays muted until the ad closes or fails to play, and it is unmuted then only
            // if sound is on in settings.
            audioManager.Mute(true);

            MoPubAndroid.ShowRewardedVideo(adUnitId, GetCustomData());
        }

        private void OnSdkInitializedEvent(string adId)
        {
            logger.I("RewardedAd SDK Initialized");

            RequestAd();
        }

        /// <summary>
        /// The reward event is expected before the close event; if it never comes, the ad counts as
        /// closed without reward.
        /// </summary>
        private void OnRewardedVideoClosedEvent(string adId)
        {
            logger.I("RewardedAd Closed");
            loadingWidget.HideLoadingWidget();

            if (settingsModel.SoundOn)
            {
                audioManager.Mute(false);
            }

            if (rewardReceived)
            {
                RewardedAdCompletedSignal.Dispatch(showRequest.placement);
                SendAnalyticsEvent(true);
            }
            else
            {
                RewardedAdClosedSignal.Dispatch(showRequest.placement);
                SendAnalyticsEvent(false);
            }

            // Another ad is requested right away so the next ShowAd can find one loaded.
            RequestAd();
        }

        private void OnRewardedVideoReceivedRewardEvent(string adId, string label, float reward)
        {
            logger.I("RewardedAd Reward Received");
            rewardReceived = true;
        }

        private void OnRewardedVideoFailedToPlayEvent(string adId, string error)
        {
            logger.I("RewardedAd Failed To Play: " + error);
            loadingWidget.HideLoadingWidget();

            if (settingsModel.SoundOn)
            {
                audioManager.Mute(false);
            }

            RequestAd();
            // The user is told no video is available, even though a fresh ad request has already
            // been sent.
            notificationManager.ShowNotification("Sorry... There are no videos available at the moment.\nPlease try again later...", Notification.defaultTimeout, Notification.NotificationId.NoRewardedAd);
        }

        private void OnRewardedVideoExpiredEvent(string adId)
        {
            logger.I("RewardedAd Expired");
            RequestAd();
        }

        /// <summary>
        /// Retries are capped: each failure schedules one reload after 15 seconds, and each reload
        /// adds one to the count. With ten straight failures the count reaches 10, and the eleventh
        /// failure stops retrying until a successful load resets it.
        /// </summary>
        private void OnRewardedVideoFailedEvent(string adId, string error)
        {
            logger.I("RewardedAd Failed To Load: " + error);

            const int maximumTryCount = 10;
            if (reloadTryCount >= maximumTryCount)
            {
                return;
            }

            // Any pending reload is cancelled first, so at most one delayed reload is ever
            // scheduled.
            if (delayedReload != default(CoroutineHandle))
            {
                Timing.KillCoroutines(delayedReload);
            }

            delayedReload = Timing.RunCoroutine(DelayedReload());
        }

        private void OnRewardedVideoLoadedEvent(string adId)
        {
            logger.I("RewardedAd Loaded");
            // A successful load restores the full retry budget for later failures.
            reloadTryCount = 0;
        }

        private IEnumerator<float> DelayedReload()
        {
            const int delay = 15;
            yield return Timing.WaitForSeconds(delay);
            ++reloadTryCount;
            RequestAd();
        }

        private void RequestAd()
        {
            MoPubAndroid.RequestRewardedVideo(adUnitId, null, null, null, 99999, 99999, null);
        }

        /// <summary>
        /// Returns null when the request has no service endpoint, so no custom data goes with the
        /// ad. Otherwise it fills token, zid and type into the request's customData, creating it if
        /// needed. That object is then serialized to JSON, encoded as UTF-8 and turned into Base64.
        /// </summary>
        private string GetCustomData()
        {
            if (string.IsNullOrEmpty(showRequest.serviceEndPoint))
            {
                return null;
            }

            if (showRequest.customData == null)
            {
                showRequest.customData = new CustomData();
            }

            showRequest.customData.token = appModel.web_token;
            showRequest.customData.zid = wellezoModel.wellezoData.zid;
            showRequest.customData.type = showRequest.serviceEndPoint;

            var json = JsonUtility.ToJson(showRequest.customData);
            var customBytes = Encoding.UTF8.GetBytes(json);
            var base64 = Convert.ToBase64String(customBytes);

            return base64;
        }

        /// <summary>
        /// Reads the request stored by ShowAd, so it relies on a ShowAd call having happened first.
        /// </summary>
        private void OnRewardReceived(string place)
        {
            ShowRewardNotification();

            // The reward is cast from long to int when it is reported.
            Taxonomy taxonomy = new Taxonomy(showRequest.adType, "reward_receive", showRequest.placement, "unity_ads", zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendAdMonetizationEvent((int)showRequest.reward, taxonomy, showRequest.adId);
        }

        private void ShowRewardNotification()
        {
            if (!showRequest.showNotification)
            {
                return;
            }

            notificationManager.ShowNotification("Congratulations!\nYou just grabbed the reward.", Notification.defaultTimeout, Notification.NotificationId.Congratulation);
        }

        /// <summary>
        /// Every close sends a monetization event with either the complete or the close-button
        /// action. Requests whose ad type is "interstitial" also send a performance event with the
        /// same action.
        /// </summary>
        private void SendAnalyticsEvent(bool isRewarded)
        {
            var taxonomy = new Taxonomy(showRequest.adType, isRewarded ? "ad_watch_complete" : "ad_close_button", showRequest.placement, "unity_ads", zTrackHelper.GetUserChipGemLevel());
            zTrackManager.SendAdMonetizationEvent((int)showRequest.reward, taxonomy, showRequest.adId);
            if(showRequest.adType.Equals("interstitial")) 
            {
                var adTaxonomy = new Taxonomy("interstitial", showRequest.placement, string.Empty, (isRewarded ? "ad_watch_complete" : "ad_close_button"), zTrackHelper.GetUserChipGemLevel());
                zTrackManager.SendAdPerformanceEvent(adTaxonomy, string.Empty);
            }
        }

        /// <summary>
        /// Filled by callers of ShowAd. The placement goes out in signals, and the other fields
        /// feed analytics and the encoded custom data.
        /// </summary>
        public class ShowRequest
        {
            public string serviceEndPoint;
            public string placement;
            public string adId;
            public string adType;
            public bool showNotification;
            public long reward;
            public CustomData customData;
        }

        public class CustomData
        {
            public string token;
            public string type;
            public long zid;
        }

        /// <summary>
        /// Extra fields for custom data; an instance can be set as a request's customData.
        /// </summary>
        public class LevelUpData : CustomData
        {
            public string event_id;
        }

        public class DailyWinData : CustomData
        {
            public string chips_bonus;
        }
    }
}
