/*
 * Holds session state (login status, tokens, server list, daily bonus data) and builds the address
 * of each HTTP service by joining a relative path to the host chosen from the server type and the
 * build kind. HttpHost returns the dev or test host only in non-production builds, so each URL
 * property follows a change to Server the next time it is read. PostConstruct must run after
 * injection to create the ping helper from the injected network service; until then ping is null.
 * GetNextServer hands out serverList entries in rotation, and the static helpers store the
 * preferred server type in player prefs.
 */
using System;
using System.Collections.Generic;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using UnityEngine;
using net.fendenor.gaminglib.build;

namespace net.fendenor.ginrummy
{
    public class AppModel
    {
        /// <summary>
        /// Picks which host HttpHost returns; DEVELOPMENT and TEST take effect only in
        /// non-production builds.
        /// </summary>
        public enum ServerType
        {
            DEVELOPMENT,
            PRODUCTION,
            TEST
        }

        /// <summary>
        /// Store link that StoreUrl returns on iOS builds.
        /// </summary>
        const string iOSStoreUrl = "itms-apps://itunes.apple.com/app/idYOUR_APP_ID";

        /// <summary>
        /// Each host root ends with a slash because the relative paths below are appended directly,
        /// with no separator added.
        /// </summary>
        const string devHttpServerHost = "https://dev.cardgame.example/";
        const string testHttpServerHost = "https://test.cardgame.example/";
        const string productionHttpServerHost = "https://cardgame.example/";

        /// <summary>
        /// Relative service paths joined to HttpHost by the properties below; none starts with a
        /// slash, so each join gives exactly one separator.
        /// </summary>
        const string feedbackUrl = "feedback/";
        const string paymentUrl = "payment";
        const string savePushTokenUrl = "mobile/device_information";
        const string gameCenterSynchronizeUrl = "mobile/device_information/game_center_id";
        const string gameCenterDeviceIdsUrl = "mobile/get_device_information_by_game_center_id";
        /// <summary>
        /// GameCenterDeviceAccountsUrl and GoogleDeviceAccountsUrl both use this path, so both
        /// resolve to the same address.
        /// </summary>
        const string userByDeviceIdUrl = "mobile/get_user_info_by_device_id";
        const string videoAdNetworkUrl = "ad/get/pre_login";
        const string leaderboardUrl = "leaderboard";
        const string inviteRewardUrl = "fb_request/send";
        const string specialOfferUrl = "offer/get";
        const string specialOfferTriggerUrl = "offer/event_complete";
        const string specialOfferPurchaseUrl = "offer/purchase";
        const string dailyBonusUrl = "dailybonus/collect"; 
        const string ratePopupUrl = "static/mobile_popup/rate";
        const string storeReviewUrl = "mobile/store_review";
        const string wheelOfFortuneGiftUrl = "game_event/wheel_of_fortune_end";
        const string videoAdUrl = "ad/get";
        const string googleDeviceIdsUrl = "mobile/get_device_information_by_google_id";
        const string googleDeviceSaveUrl = "mobile/device_information/google_id";
        const string lockedFeaturesQueryUrl = "feature/get_list";
        const string lockedFeaturesBuyUrl = "feature/buy";
        const string lockedFeaturesPurchasedUrl = "game_event/feature_purchase";
        const string lockedFeaturesTriggerTrialUrl = "feature/trigger";
        /// <summary>
        /// The {0} placeholder is left in place by LegalUrl, so callers must pass its result
        /// through string.Format to fill in the type.
        /// </summary>
        const string legalUrl = "legal_redirect.php?type={0}&lang=en";
        const string getUserFeaturesUrl = "feature/get_user_features";
        const string notificationSettingUrl = "mobile_client_configuration/save";
        const string customWebPopupUrl = "mobile/popup/login";

        /// <summary>
        /// Player prefs key under which GetPreferredServerTypeKey and SetPreferredServerTypeKey
        /// keep the server type.
        /// </summary>
        const string serverTypeKey = "ServerTypeKey";

        /// <summary>
        /// Socket server candidates that GetNextServer hands out in rotation; Reset sets this to
        /// null, so it must be assigned again before the next rotation.
        /// </summary>
        public List<ServerInfo> serverList;
        public string hash;
        public string web_token;
        public string payload;
        public DailyBonusData dailyBonusData;
        public uint lastConsumedTotalDailyBonus;
        public LoginState loginStatus;
        public LoginInprogressType loginInprogress;
        public DateTime loginDataReceiveDate;
        public DateTime loginStartTime;
        public bool facebookLoginStartedAutomatically;
        public bool newVersion;

        /// <summary>
        /// Defaults to PRODUCTION, so a model whose Server is never set resolves to the production
        /// host.
        /// </summary>
        private ServerType server = ServerType.PRODUCTION;
        /// <summary>
        /// Built from the running app's identifier when the model is constructed, so the Android
        /// and Amazon links open this app's own store page.
        /// </summary>
        private readonly string androidStoreUrl = "market://details?id=" + Application.identifier;
        private readonly string amazonStoreUrl = "amzn://apps/android?p=" + Application.identifier;

        /// <summary>
        /// Created in PostConstruct and null before it runs.
        /// </summary>
        IPing _ping;
        /// <summary>
        /// Next position in serverList; GetNextServer wraps it modulo the list count before each
        /// use.
        /// </summary>
        int currentServerIndex;

        [Inject]
        public INetworkService networkService { get; set; }

        public ServerType Server
        {
            get { return server; }
            set { server = value; }
        }

        /// <summary>
        /// Runs after injection so that networkService is already set when the ping helper captures
        /// it.
        /// </summary>
        [PostConstruct]
        public void PostConstruct()
        {
            _ping = new Ping(networkService);
        }

        /// <summary>
        /// A production build never reports a test server, whatever Server holds.
        /// </summary>
        public bool IsTestServer
        {
            get { return !BuildInfo.isProductionBuild() && Server == ServerType.TEST; }
        }

        public bool IsDevServer
        {
            get { return !BuildInfo.isProductionBuild() && Server == ServerType.DEVELOPMENT; }
        }

        /// <summary>
        /// True for every production build whatever Server holds, and in other builds only when
        /// Server is PRODUCTION. Example: a non-production build with Server set to TEST gives
        /// false here and true from IsTestServer.
        /// </summary>
        public bool IsProductionServer
        {
            get { return BuildInfo.isProductionBuild() || Server == ServerType.PRODUCTION; }
        }

        public IPing ping
        {
            get { return _ping; }
        }

        /// <summary>
        /// Falls back to the production host whenever neither check passes. Example: a production
        /// build with Server set to DEVELOPMENT fails both checks and gets the production host.
        /// </summary>
        public string HttpHost
        {
            get
            {
                if (IsDevServer)
                {
                    return devHttpServerHost;
                }

                if (IsTestServer)
                {
                    return testHttpServerHost;
                }

                return productionHttpServerHost;
            }
        }

        public string FeedbackUrl
        {
            get
            {
                return HttpHost + feedbackUrl;
            }
        }

        public string PaymentUrl
        {
            get
            {
                return HttpHost + paymentUrl;
            }
        }

        public string SavePushTokenUrl
        {
            get
            {
                return HttpHost + savePushTokenUrl;
            }
        }

        public string GameCenterSynchronizeUrl
        {
            get
            {
                return HttpHost + gameCenterSynchronizeUrl;
            }
        }

        public string GameCenterDeviceIdsUrl
        {
            get
            {
                return HttpHost + gameCenterDeviceIdsUrl;
            }
        }

        /// <summary>
        /// Shares its path with GoogleDeviceAccountsUrl; both look the account up by device id.
        /// </summary>
        public string GameCenterDeviceAccountsUrl
        {
            get
            {
                return HttpHost + userByDeviceIdUrl;
            }
        }

        public string LeaderboardUrl
        {
            get
            {
                return HttpHost + leaderboardUrl;
            }
        }

        public string InviteRewardUrl
        {
            get
            {
                return HttpHost + inviteRewardUrl;
            }
        }

        public string SpecialOfferUrl
        {
            get
            { 
                return HttpHost + specialOfferUrl;
            }
        }

        public string SpecialOfferTriggerUrl
        {
            get
            { 
                return HttpHost + specialOfferTriggerUrl;
            }
        }

        public string SpecialOfferPurchaseUrl
        {
            get
            {
                return HttpHost + specialOfferPurchaseUrl;
            }
        }

        public string DailyBonusUrl
        {
            get
            {
                return HttpHost + dailyBonusUrl;
            }
        }

        public string RatePopupUrl
        {
            get
            {
                return HttpHost + ratePopupUrl;
            }
        }

        public string StoreReviewUrl
        {
            get
            {
                return HttpHost + storeReviewUrl;
            }
        }

        public string WheelOfFortuneGiftUrl
        {
            get
            {
                return HttpHost + wheelOfFortuneGiftUrl;
            }
        }

        public string VideoAdUrl
        {
            get
            {
                return HttpHost + videoAdUrl;
            }
        }

        public string VideoAdNetworkUrl
        {
            get
            {
                return HttpHost + videoAdNetworkUrl;
            }
        }

        public string LockedFeaturesQueryUrl
        {
            get
            {
                return HttpHost + lockedFeaturesQueryUrl;
            }
        }

        public string LockedFeaturesBuyUrl
        {
            get
            {
                return HttpHost + lockedFeaturesBuyUrl;
            }
        }

        public string LockedFeaturesPurchasedUrl
        {
            get
            {
                return HttpHost + lockedFeaturesPurchasedUrl;
            }
        }

        public string LockedFeaturesTriggerTrialUrl
        {
            get
            {
                return HttpHost + lockedFeaturesTriggerTrialUrl;
            }
        }

        public string GoogleDeviceIdsUrl
        {
            get
            {
                return HttpHost + googleDeviceIdsUrl;
            }
        }

        public string GoogleDeviceAccountsUrl
        {
            get
            {
                return HttpHost + userByDeviceIdUrl;
            }
        }

        public string GoogleDeviceSaveUrl
        {
            get
            {
                return HttpHost + googleDeviceSaveUrl;
            }
        }

        /// <summary>
        /// Still holds the {0} placeholder, which the caller fills in.
        /// </summary>
        public string LegalUrl
        {
            get
            {
                return HttpHost + legalUrl;
            }
        }

        public string GetUserFeaturesUrl
        {
            get
            {
                return HttpHost + getUserFeaturesUrl;
            }
        }

        public string NotificationSettingUrl
        {
            get
            {
                return HttpHost + notificationSettingUrl;
            }
        }

        public string CustomWebPopupUrl
        {
            get
            {
                return HttpHost + customWebPopupUrl;
            }
        }

        /// <summary>
        /// Static and independent of HttpHost, so it does not change with the server type.
        /// </summary>
        public static string PaymentFraudUrl
        {
            get
            {
                return "https://api.payments.example/iap/v3/screen";
            }
        }

        /// <summary>
        /// Android is checked first, with the Amazon market checked inside it. Returns null on any
        /// platform other than Android or iOS, so callers must handle null.
        /// </summary>
        public string StoreUrl
        {
            get
            {
                if (BuildInfo.isAndroid())
                {
                    if (BuildInfo.isAmazonMarket())
                    {
                        return amazonStoreUrl;
                    }

                    return androidStoreUrl;
                }

                if (BuildInfo.isIOS())
                {
                    return iOSStoreUrl;
                }

                return null;
            }
        }

        /// <summary>
        /// Builds addresses for paths that have no named property; the suffix should not start with
        /// a slash, because every host already ends with one.
        /// </summary>
        public string GenerateServiceUrl(string suffix)
        {
            return HttpHost + suffix;
        }

        /// <summary>
        /// Round-robin rotation: the index is reduced modulo Count before indexing, then advanced.
        /// Example with three servers: the calls return entries 0, 1, 2; the index then reaches 3,
        /// which the next call wraps to 0. Wrapping before the read also keeps the index in range
        /// after a shorter list is assigned. serverList must be non-null and non-empty.
        /// </summary>
        public ServerInfo GetNextServer()
        {
            currentServerIndex = currentServerIndex % serverList.Count;
            ServerInfo server = serverList [currentServerIndex];
            ++currentServerIndex;
            return server;
        }

        /// <summary>
        /// Returns PRODUCTION when nothing is stored, and passes PRODUCTION to GetEnum as its
        /// default value.
        /// </summary>
        public static ServerType GetPreferredServerTypeKey()
        {
            if(PlayerPrefs.HasKey(serverTypeKey))
            {
                ServerType serverType = PlayerPrefsUtil.GetEnum<ServerType>(serverTypeKey, ServerType.PRODUCTION);
                return serverType;
            }
            return ServerType.PRODUCTION;
        }

        /// <summary>
        /// Only writes the stored preference; the Server of any existing instance stays unchanged.
        /// </summary>
        public static void SetPreferredServerTypeKey(ServerType serverType)
        {
            PlayerPrefsUtil.SetEnum<ServerType>(serverTypeKey, serverType);
        }

        /// <summary>
        /// Puts login-bound state back to not logged in. web_token, payload, loginInprogress, the
        /// two timestamps, Server and currentServerIndex keep their values.
        /// </summary>
        public void Reset()
        {
            loginStatus = LoginState.NOT_LOGGED_IN;
            serverList = null;
            hash = null;
            dailyBonusData = null;
            lastConsumedTotalDailyBonus = 0;
            newVersion = false;
        }
    }
}
