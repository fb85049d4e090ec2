/*
 * Sets up the tracking and analytics stack and turns game actions into named count events.
 * Initialize must run first. It builds the network package, then the common services, then the
 * track package and then the analytics package, each taking the previous one. It also records the
 * device identifiers. OnUserAuthenticated then attaches a session and demographics and sends
 * one-time device association events. It also starts a ping every 300 seconds. Most Send methods
 * are one-line wrappers that log a count under a fixed event name through the batched track
 * service. A dropped batched call is logged and reported as a separate custom event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fabric.Answers;
using MovementEffects;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using UnityEngine;
using Wellezo.Core.Net;
using Wellezo.Core.Platform;
using Wellezo.Core.UnityUtil;
using Wellezo.Core.Util;
using Wellezo.Metrics.Analytics;
using Wellezo.Metrics.Analytics.Adapters;
using Wellezo.Metrics.Analytics.Adapters.Implementations;
using Wellezo.Dravalin.Services.Common;
using Wellezo.Dravalin.Services.Track;
using Environment = Wellezo.Metrics.Analytics.Environment;
using DeviceInfo = Wellezo.Core.Platform.DeviceInfo;
using Taxonomy = Wellezo.Dravalin.Services.Track.Taxonomy;

namespace net.fendenor.ginrummy
{
    public class ZTrackManager : IZTrackManager
    {
        /// <summary>
        /// Formatted with the user's uid, for example "Associated_42", as the preferences key that
        /// marks the device mapping as sent.
        /// </summary>
        private const string AssociateKey = "Associated_{0}";
        
        /// <summary>
        /// Stays at its default value until the ping coroutine starts, which lets StartPingEvent
        /// tell whether a loop is already running.
        /// </summary>
        private CoroutineHandle pingEventHandle;
        readonly Dictionary<string, bool> _funnelRecordDictionary = new Dictionary<string, bool>();
        /// <summary>
        /// Filled once by SetIdentifiers, then read by both device association loops, so each loop
        /// logs one event per identifier.
        /// </summary>
        private Dictionary<string, string> identifiers = new Dictionary<string, string>();
        
        [Inject] public ICoroutineRunner CoroutineRunner { get; set; }
        [Inject] public UserModel UserModel { get; set; }
        [Inject] public WellezoModel WellezoModel { get; set; }
        [Inject] public IPeakLogger Logger { get; set; }
        [Inject] public AppModel AppModel { get; set; }

        AnalyticsPackageBase Analytics { get; set; }
        NetPackageBase Net { get; set; }
        ServicesCommonPackageBase ServicesCommon { get; set; }
        TrackPackage Track { get; set; }
        
        /// <summary>
        /// All packages and properties used by the other methods are created here, so calling a
        /// Send method before Initialize fails on a null Track or Analytics.
        /// </summary>
        public void Initialize()
        {
            var unityPrefs = new UnityPreferences();
            var dispatcher = new UnityThreadDispatcher();

            var isProductionServer = AppModel.IsProductionServer;
            string wellezoAppId = isProductionServer ? "YOUR_PROD_APP_ID" : "YOUR_DEV_APP_ID";
            
            NetSettings netSettings = new NetSettings.Builder
            {
                ActiveCheckUrl = "api.tracking.example",
            }.Build();
                
            UnityWebClient unityWebClient = new UnityWebClient(netSettings, dispatcher);
            // Reachability is taken from CheckInternetReachability instead of from the platform
            // directly.
            ReachabilityNetStatus reachabilityNetStatus =  new ReachabilityNetStatus(CheckInternetReachability, netSettings, dispatcher);
            Net = new NetPackage(unityWebClient, dispatcher, netSettings, reachabilityNetStatus);
            // Periodic network checks begin before any service that sends requests is built.
            Net.NetStatus.StartPeriodicCheck();

            var settings = new ServicesSettings.Builder
            {
                WellezoAppId = wellezoAppId,
                ThreadDispatcher = dispatcher,
                WellezoServiceUrl = "https://api.tracking.example/",
            }.Build();

            ServicesCommon = new ServicesCommonPackage(Net, settings);
                        
            IHeartBeat  heartBeat = dispatcher.GenerateHeartBeat();
            Track= new TrackPackage(ServicesCommon, heartBeat, Net, dispatcher, unityPrefs, Application.persistentDataPath);

            var trackService = new DravalinTrackServiceAdapter(ServicesCommon.Client, Track.Service);
            var env = isProductionServer ? Environment.Production : Environment.Development;
            var settingsAnalytics = new AnalyticsSettings.Builder(wellezoAppId, BuildInfo.BuildNumber)
            {
                Environment = env
            }.Build();

            Analytics = new AnalyticsPackage(settingsAnalytics, trackService, unityPrefs);
            // Subscribed before the app-start call, so a call dropped from that point on is still
            // reported.
            Track.BatchedService.OnCallDropped += OnCallDropped;
            Analytics.AnalyticsService.OnAppStarted();
            
            // App shutdown is reported to analytics from the coroutine runner's quit listener.
            CoroutineRunner.AddOnQuitListener(() =>
            {
                Analytics.AnalyticsService.OnAppShutdown();
            });

            SetIdentifiers();
        }

        void SetIdentifiers()
        {
            // Dictionary.Add throws on a repeated key, so Initialize can run only once per
            // instance.
            identifiers.Add("android_id" ,DeviceInfo.AndroidId);
            identifiers.Add("google_aid" ,DeviceInfo.GoogleAdvertisingId);
        }

        /// <summary>
        /// Logs the cause locally, then reports the dropped call and its cause as a custom event.
        /// </summary>
        private void OnCallDropped(object sender, TrackCallDroppedEventArgs e)
        {
            Logger.D("zTrack : event dropped cause" + e.Cause);
            var param = new Dictionary<string, object>
            { {"call", e.DroppedCall}, { "cause", e.Cause } };
            Answers.LogCustom("ZTCallDropped", param);
        }

        
        private static NetworkReachability CheckInternetReachability()
        {
            // iOS always reports carrier data reachability. Other platforms use Unity's current
            // reachability value.
            if (BuildInfo.isIOS())
            {
                return NetworkReachability.ReachableViaCarrierDataNetwork;
            }
            return Application.internetReachability;
        }

        public void OnUserAuthenticated()
        {
            // Returns without doing anything if Initialize has not yet built the services.
            if (ServicesCommon == null)
            {
                return;
            }
            if (Analytics == null)
            {
                return;
            }
            var zid = new Zid(WellezoModel.wellezoData.zid);
            var snuid = new Snuid(UserModel.UserId);
            var session = new ServiceSession(string.Empty, zid, Snid.WellezoTurkey, snuid);
            // The session token is given DateTime.MaxValue as its expiry.
            session.SetToken(WellezoModel.wellezoData.ztoken, DateTime.MaxValue);
            ServicesCommon.Client.SetSession(session);
            // The cast needs the concrete AnalyticsService for its shared settings, and it throws
            // if the package holds another implementation.
            var analyticsService = (AnalyticsService) Analytics.AnalyticsService;
            // Demographics are set before OnUserAuthenticated so that call has them. The locale is
            // fixed and the user name is empty.
            analyticsService.SharedState.Settings.Demographic = new Demographic
            {
                Email = UserModel.GetEmail(),
                FirstName = UserModel.user.GetFirstName(),
                LastName = UserModel.user.GetLastName(),
                Locale = "en_US",
                UserName = string.Empty
            };
            Analytics.AnalyticsService.OnUserAuthenticated(Snid.WellezoTurkey);
            // The funnel records are cleared on every authentication, so they start empty for each
            // signed-in user.
            _funnelRecordDictionary.Clear();
            SendAdjustDeviceTracking();
            SendSNUidDeviceMapping(zid);
            SendUniqueDeviceIdentifier();
            // Each authentication runs the device association steps again. The ping loop starts
            // only once.
            StartPingEvent();
        }

        private void SendPingEvent()
        {
            // The ping carries the build version, the device UID and the Adjust id. The last two
            // fields are empty.
            Taxonomy taxonomy =
                new Taxonomy(BuildInfo.Version, BuildInfo.DeviceUID, com.adjust.sdk.Adjust.getAdid(),
                    String.Empty, String.Empty);
            Track.BatchedService.LogCount("ping", 1, taxonomy, Analytics.AnalyticsService.SessionId);
        }

        private void StartPingEvent()
        {
            // A handle other than the default means the loop already exists, and starting another
            // would double the pings.
            if (pingEventHandle != default(CoroutineHandle))
            {
                return;
            }
            pingEventHandle = Timing.RunCoroutine(PingEventRoutine());
        }

        IEnumerator<float> PingEventRoutine()
        {
            // Sends at once, then every 300 seconds until the coroutine is killed.
            while (true)
            {
                SendPingEvent();
                yield return Timing.WaitForSeconds(300);
            }
        }
        
        private void SendSNUidDeviceMapping(Zid zid)
        {
            String key = string.Format(AssociateKey, UserModel.user.uid);
            // The flag is stored per uid, so each user on a device is mapped once. It is set only
            // after the event is logged.
            bool hasSentAssociate = PlayerPrefsUtil.GetBool(key);
            if (hasSentAssociate)
            {
                return;
            }
            
            // Guests are sent as Snid.Unknown and all other users as Snid.Facebook.
            var userSnid = UserModel.IsGuest(UserModel.user.uid) ? Snid.Unknown : Snid.Facebook;
            // long.Parse throws if UserModel.UserId is not numeric, and then the sent flag is not
            // stored.
            Track.BatchedService.LogAssociate("snuid_device_mapping", BuildInfo.DeviceUID,null, ((int)userSnid), long.Parse(UserModel.UserId), GetDeviceId(),null, null, zid);
            PlayerPrefsUtil.SetBool(key, true);
        }

        private void SendAdjustDeviceTracking()
        {
            foreach (var pair in identifiers)
            {
                // The identifier's key, such as "android_id", goes in the fourth taxonomy field,
                // and its value is the associated id.
                var taxonomy = new Taxonomy(DeviceInfo.OperatingSystem, DeviceInfo.Platform.ToString(),
                    DeviceInfo.DeviceModel ,pair.Key, BuildInfo.BuildNumber);
                Track.BatchedService.LogAssociate("adjust_device_tracking", pair.Value, taxonomy, value4:com.adjust.sdk.Adjust.getAdid());
            }
        }

        private void SendUniqueDeviceIdentifier()
        {
            foreach (var pair in identifiers)
            {
                // The first field is "true" only when ad tracking is explicitly disabled. An
                // enabled or unknown state gives "false".
                var taxonomy = new Taxonomy((DeviceInfo.IsAdTrackingEnabled == TriState.False).ToString().ToLower(),
                    "0.9.20", AppModel.IsProductionServer ? "prod" : "dev" ,pair.Key , "SDK");
                Track.BatchedService.LogAssociate("unique_device_identifier", pair.Value, taxonomy);
            }
        }
        
        /// <summary>
        /// The Send methods below differ only in event name and in which of value, taxonomy and
        /// attribute they pass. A null value logs the event without a count.
        /// </summary>
        public void SendGameEndEvent(int value, Taxonomy taxonomy, string attribute)
        {
            Track.BatchedService.LogCount("game_end", value, taxonomy, attribute);
        }

        public void SendTournamentEvent(int value, Taxonomy taxonomy, string attribute)
        {
            Track.BatchedService.LogCount("tournament", value , taxonomy , attribute);
        }

        public void SendChestEvent(int value, Taxonomy taxonomy, string attribute)
        {
            Track.BatchedService.LogCount("chest", value , taxonomy , attribute);
        }

        public void SendFeatureEvent(int level, Taxonomy taxonomy, string attribute)
        {
            Track.BatchedService.LogCount("feature", level, taxonomy, attribute);
        }
        
        public void SendInboxEvent(int amount, Taxonomy taxonomy)
        {
            Track.BatchedService.LogCount("inbox", amount, taxonomy);
        }

        public void SendSettingsEvent(int? value, Taxonomy taxonomy)
        {
            Track.BatchedService.LogCount("settings", value, taxonomy);
        }

        public void SendLuckySpinEvent(int eventId, Taxonomy taxonomy)
        {
             Track.BatchedService.LogCount("lucky_spin", eventId, taxonomy, string.Empty);
        }
        
        public void SendLoginEvent(int level, Taxonomy taxonomy)
        {
            Track.BatchedService.LogCount("login", level, taxonomy);
        }

        public void SendABTestEvent(int level, Taxonomy taxonomy, string version)
        {
            Track.BatchedService.LogCount("ab_tag", level, taxonomy,version);
        }

        public void SendGameStartEvent(int bet, Taxonomy taxonomy, string gameId)
        {
            Track.BatchedService.LogCount("game_start", bet, taxonomy, gameId);
        }

        public void SendAdMonetizationEvent(int reward, Taxonomy taxonomy, string adId)
        {
            Track.BatchedService.LogCount("ad_monetization", reward, taxonomy, adId);
        }
        
        public void SendPurchaseEvent(int amount, Taxonomy taxonomy, string price)
        {
            Track.BatchedService.LogCount("purchase", amount, taxonomy, price);
        }

        public void SendOfferEvent(int amount, Taxonomy taxonomy)
        {
            Track.BatchedService.LogCount("offer", amount, taxonomy, string.Empty);
        }

        public void SendClickEvent(int value, Taxonomy taxonomy)
        {
            Track.BatchedService.LogCount("click", value, taxonomy);
        }

        public void SendNotificationEvent(Taxonomy taxonomy, string attribute)
        {
            Track.BatchedService.LogCount("notification", null, taxonomy, attribute);
        }

        public void SendWinStreakRecoverEvent(int value, Taxonomy taxonomy, string attribute)
        {
            Track.BatchedService.LogCount("win_streak_bring_back" , value, taxonomy , attribute);
        }
        
        public void SendAdPerformanceEvent(Taxonomy taxonomy, string reward)
        {
            Track.BatchedService.LogCount("ad_placement_performace", null, taxonomy, reward);
        }

        public void SendFraudCheckEvent(int level, Taxonomy taxonomy)
        {
            Track.BatchedService.LogCount("payment_check", level, taxonomy, string.Empty);
        }

        public void SendFirstUserEvent(Taxonomy taxonomy, string uniqueId)
        {
            Track.BatchedService.LogCount("first_user_funnel", null, taxonomy, uniqueId);
        }
        
        public void SendMessageEvent(Taxonomy taxonomy)
        {
            Track.BatchedService.LogCount("message",null, taxonomy, string.Empty);
        }
        
        public void SendRoundEndEvent(Taxonomy taxonomy, string gameId)
        {
           Track.BatchedService.LogCount("round_end",null, taxonomy, gameId);
        }

        /// <summary>
        /// Unlike the other events, level-ups go through the analytics service instead of the
        /// batched track service.
        /// </summary>
        public void SendLevelUpEvent(string level)
        {
            Analytics.AnalyticsService.OnLevelUp(level);
        }

        private string GetDeviceId()
        {
            // The device id for the user mapping is the Android id, the same value stored under
            // "android_id" in identifiers.
            return DeviceInfo.AndroidId;
        }
    }
}
