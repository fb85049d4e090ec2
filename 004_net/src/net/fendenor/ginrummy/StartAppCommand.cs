/*
 * Runs the application's start-up sequence. It configures logging and the network service, loads
 * settings, and starts billing, audio, analytics, notifications, tweening, guest avatars and the
 * device and permission helpers. It then picks the server, applies frame-rate and touch settings,
 * prepares the texture caches, starts ads and tracking, and sends the first-user event. LogVersion
 * relies on the logger being configured first in this sequence.
 */
namespace net.fendenor.ginrummy
{
    using System;
    using DG.Tweening;
    using net.fendenor.gaminglib.audio;
    using net.fendenor.gaminglib.build;
    using net.fendenor.gaminglib.caching;
    using net.fendenor.gaminglib.encryption;
    using net.fendenor.gaminglib.image;
    using net.fendenor.gaminglib.logger;
    using net.fendenor.gaminglib.network;
    using net.fendenor.gaminglib.util;
    using net.fendenor.ginrummy.analytics;
    using net.fendenor.ginrummy.billing;
    using net.fendenor.ginrummy.signals;
    using net.fendenor.ginrummy.util;
    using strange.extensions.command.impl;
    using UnityEngine;

    using Util;
    using Wellezo.GinRummyPlus.Analytics;
    using Wellezo.Dravalin.Services.Track;

    public class StartAppCommand : Command
    {
        private const int TARGET_FRAME_RATE = 60;
        private const string cacheClearVersion = "CacheClearVersion";
        private const int MAX_LRU_CACHE_ITEM = 100;

        #region Injected members

        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public IResponseFactory responseFactory { get; set; }

        [Inject]
        public IEncryption encryption { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public SettingsModel settingsModel { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public IBillingLibraryHelper billingHelper { get; set; }

        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public IAnalyticsService analyticsService { get; set; }

        [Inject]
        public INotificationService notificationService { get; set; }

		[Inject]
		public PictureUtil pictureUtil { get; set; }

        [Inject]
        public IMemoryCache<Texture2DWrapper> memoryCache { get; set; }

        [Inject]
        public IDiskCache diskCache { get; set; }

        [Inject]
        public IPermissionHelper permissionHelper { get; set; }

        [Inject]
        public IDeviceSupportHelper deviceSupportHelper { get; set; }

        [Inject]
        public GetAdNetworkSignal getAdNetworkSignal { get; set; }

        [Inject]
        public IZTrackManager ZTrackManager { get; set; }

        [Inject]
        public FirstUserAnalytics firstUserAnalytics { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public RewardedAdManager rewardedAdManager{get;set;}

        #endregion

        #region implemented abstract members of Command

        public override void Execute()
        {
            ConfigureLogger();
            ConfigureNetworkService();
            settingsModel.LoadSettings();
            billingHelper.ConfigureHelper();
            audioManager.Initialize();
            LogVersion();
            ConfigureAnalyticsService();
            ConfigureNotificationService();
            InitializeDoTween();
            LoadGuestAvatars();
            deviceSupportHelper.Initialize();
            permissionHelper.Initialize();

            // Production builds always use the production server. Any other build replaces it with
            // the preference from AppModel.GetPreferredServerTypeKey.
            appModel.Server = AppModel.ServerType.PRODUCTION;
            if (!BuildInfo.isProductionBuild())
            {
                AppModel.ServerType preferedServer = AppModel.GetPreferredServerTypeKey();
                appModel.Server = preferedServer;
            }
            ConfigureApp();
            InitializeAndClearCacheOnVersion();

            // The rewarded-ad manager is optional here and is only initialized when one was
            // injected.
            if (rewardedAdManager != null) {
                rewardedAdManager.InitializeAdManager();
            }
            
            getAdNetworkSignal.Dispatch();
            ZTrackManager.Initialize();

            SendFirstUserEvent();
        }

        private static void InitializeDoTween()
        {
            DOTween.Init();
            DOTween.useSmoothDeltaTime = true;
        }

        private void SendFirstUserEvent()
        {
            // A new GUID funnel id is stored on the user model before the app-init event is sent,
            // so each app start carries its own id.
            userModel.firstUserFunnelId = System.Guid.NewGuid().ToString();
            this.firstUserAnalytics.SendAppInit();
        }
        #endregion

        private void LogVersion()
        {
            logger.I(string.Format("Launching GinRummy Plus {0} ({1})", BuildInfo.Version, BuildInfo.BuildNumber));
        }

        private void ConfigureApp()
        {
            // The frame rate is set to 60 for every build, but only production builds also turn
            // off multi-touch.
            Application.targetFrameRate = TARGET_FRAME_RATE;
            if (BuildInfo.isProductionBuild())
            {
                //only single finger for the touches.
                Input.multiTouchEnabled = false;
            }
        }

        private void ConfigureNetworkService()
        {
            networkService.encryption = encryption;
            networkService.responseFactory = responseFactory;
        }


        private void ConfigureLogger()
        {
            bool productionMode = BuildInfo.isProductionBuild();

            // Logs get the "ginrummy-" prefix and a 7-day rotation, and the archive limit reuses
            // the cache size constant of 100. Console output is added only outside production
            // builds.
            LoggerConfig config = new LoggerConfig.Builder()
                .Prefix("ginrummy-")
                .RotationDays(7)
                .AutoSaveInterval(1)
                .MaxArchiveFiles(MAX_LRU_CACHE_ITEM)
                .SetProductionMode(productionMode)
                .Build();

            logger.Initialize(config);
            logger.EnableNativeLogs();

            if (!productionMode)
            {
                logger.EnableConsoleLogs();
            }
        }

        private void ConfigureAnalyticsService()
        {
            analyticsService.StartServiceInMode();
        }

        private void ConfigureNotificationService()
        {
            notificationService.StartService();
        }

        private void LoadGuestAvatars()
        {
            // Each sprite under the guest-avatar resource path becomes a texture named by its
            // index ("Guest-0", "Guest-1" and so on). The resulting array replaces the picture
            // utility's guest avatars.
            Sprite[] guestAvatars = Resources.LoadAll<Sprite>("Sprites/GuestAvatars/GuestAvatars");
			Texture2D[] avatarTextures = new Texture2D[guestAvatars.Length];

            for (int i = 0; i < guestAvatars.Length; i++)
            {
				avatarTextures[i] = ImageUtil.TextureFromSprite(guestAvatars[i]);
				avatarTextures [i].name = "Guest-"+i;
            }

			this.pictureUtil.guestAvatarArray = avatarTextures;
        }

        private void InitializeAndClearCacheOnVersion()
        {   
            (memoryCache as LruCache<Texture2DWrapper>).Initialize(MAX_LRU_CACHE_ITEM, (wrapper) => this.DestroyTexture2D(wrapper));
            // Only the key's presence is checked, not its value. Both caches are cleared whenever
            // it is missing, and the stored build number then keeps later starts from clearing
            // again.
            bool prefsHaveKey = PlayerPrefs.HasKey(cacheClearVersion);
            if (!prefsHaveKey)
            {
                memoryCache.Clear();
                diskCache.Clear();    
                PlayerPrefs.SetString(cacheClearVersion, BuildInfo.BuildNumber);
            }
        }

        /// <summary>
        /// Skips empty wrappers and wrappers marked to survive cache removal. Other textures are
        /// destroyed through the main-thread dispatcher, because Unity objects may only be
        /// destroyed on the main thread.
        /// </summary>
        private void DestroyTexture2D(Texture2DWrapper wrapper)
        {
            if (wrapper == null || wrapper.Texture == null)
            {
                return;
            }

            if (!wrapper.DontDestroyOnCacheRemove)
            {
                MainThreadDispatcher.Instance().Enqueue(()=>
                {
                    UnityEngine.Object.Destroy(wrapper.Texture);
                });
            }
        }

    }
}
