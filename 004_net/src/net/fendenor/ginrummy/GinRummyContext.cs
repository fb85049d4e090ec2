/*
 * Builds the StrangeIoC context for the whole game and then starts it. It swaps in a signal-based
 * command binder, registers signals, models, services and helpers, ties signals to the commands
 * they run, and finally dispatches the startup signal. The base constructor drives the order: it
 * calls addCoreComponents first, then Start. Start runs mapBindings, which calls
 * PrepareCommandBinder and BindAndroidThirdPartyAccount, and only then fires StartAppSignal.
 * Nearly every binding is a cross-context singleton, so child contexts inject the same signal and
 * model instances, and a listener added in one place hears a dispatch from any other.
 */
using Assets.Standard_Assets.strange.extensions.context.impl;
using Assets.Scripts.Util;
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.commands;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.leaderboard;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.util.feedback;
using net.fendenor.ginrummy.wheeloffortune;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.caching;
using net.fendenor.gaminglib.encryption;
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.image;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using strange.extensions.command.api;
using strange.extensions.injector.api;
using UnityEngine;
using Wellezo.GinRummyPlus;
using Wellezo.GinRummyPlus.Analytics;
using Wellezo.GinRummyPlus.Gifts;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Root context of the app. The signals, models and services it binds as cross-context are
    /// visible to every child context that joins it.
    /// </summary>
    public class GinRummyContext : MVCSContext
    {
        /// <summary>
        /// Key passed to the PeakEncryption instance bound to IEncryption. Every consumer of
        /// IEncryption shares that one instance, so changing this constant changes the key for all
        /// of them at once.
        /// </summary>
        const string encryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";

        /// <summary>
        /// No logic of its own. With the single-argument base constructor, the base runs
        /// addCoreComponents and then this class's Start override, so the whole binding setup and
        /// the startup dispatch happen while the object is being constructed.
        /// </summary>
        public GinRummyContext(MonoBehaviour view) : base(view)
        {
        }

        /// <summary>
        /// Overrides Start so the app-start command runs only after every binding exists.
        /// Dispatching earlier would make StartAppCommand resolve dependencies that are not yet
        /// mapped.
        /// </summary>
        public override strange.extensions.context.api.IContext Start()
        {
            // The base Start creates the core binders and then calls mapBindings. Every Bind in
            // this class has therefore run by the time this call returns.
            base.Start();

            // StartAppSignal has no injection binding of its own below. Binding it in the signal
            // command binder also registers it as an injectable singleton, so this returns the
            // same instance the command binder listens to.
            var startAppSignal = injectionBinder.GetInstance<StartAppSignal> ();
            // Runs StartAppCommand. That binding is marked Once, so it is removed after this first
            // dispatch, and any later dispatch of the signal runs nothing.
            startAppSignal.Dispatch ();

            // Returns the context itself, as the IContext contract expects, so callers can chain
            // on it.
            return this;
        }

        /// <summary>
        /// Runs before Start during construction. This is the only point where the command binder
        /// type can be changed before the base resolves its commandBinder from the injector.
        /// </summary>
        protected override void addCoreComponents()
        {
            // The base registers its default core components, including a default ICommandBinder.
            // That binding has to exist before it can be replaced below.
            base.addCoreComponents();

            // Removes the default command binder binding. Without this, the key would still carry
            // the base's binder when the base resolves commandBinder.
            injectionBinder.Unbind<ICommandBinder>();
            // The cross-context signal command binder keys commands by signal types instead of
            // events, which is why every binding in PrepareCommandBinder starts from a signal. As
            // a singleton, it is the one instance the base stores as commandBinder.
            injectionBinder.Bind<ICommandBinder>().To<CrossContextSignalCommandBinder>().ToSingleton();
        }

        /// <summary>
        /// Does all registration for the context. The order inside matters in a few places: the
        /// vibration manager is injected mid-method, and the platform account binding is made last.
        /// </summary>
        protected override void mapBindings()
        {
            // Keeps any mappings from the base class ahead of the ones added here.
            base.mapBindings();

            // When a HelpView registers with the context, the mediation binder creates a
            // HelpMediator for it and injects it.
            mediationBinder.Bind<HelpView>().To<HelpMediator>();

            // Runs before the plain signal bindings. Signals keyed here become injectable
            // singletons through the command binder, so none of them is bound again below.
            PrepareCommandBinder();

            // These signals have no command bound to them in this class; code receives them by
            // adding listeners. ToSingleton makes every injection site get the same instance, and
            // CrossContext extends that to child contexts, so a dispatch in one context reaches
            // listeners in another.
            injectionBinder.Bind<AutoPickRoomSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LoginResponseSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LoginFailedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LoginSuccessSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<JoinRoomResponseSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<JoinTableSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LeaveTableSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<StartGameSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PassSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PlayerPlaySignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<OpponentPlaySignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TurnChangeSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<UserInfoChangeSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<UserJoinedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<UserLeftSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<RoundFinishSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<EndGameSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<DeckFinishSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TimeBonusSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<QueryInventoryResultSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<UpdateProfileViewSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<MyPickTurnStartedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<MyPickTurnEndedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<HandCardBeganDraggingSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PlayerThrewCardSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PlayerPressedSortButtonSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<CardIndexChangedByDraggingSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxResponseSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxCountSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PurchaseFailedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PurchaseVerifiedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<RestoreGameSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<InvitableUserListSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<FriendStatusChangeSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<SendJoinFriendRequestSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<IncomingFriendshipSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<SentFriendshipSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<FriendListUpdatedSignal>().ToSingleton().CrossContext();

            // The three offer signals share one instance each, so a count change, an added offer
            // and an expiry can all be observed by any view that injects them.
            injectionBinder.Bind<ExclusiveOfferCountChangedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ExclusiveOfferAddedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ExclusiveOfferExpiredSignal>().ToSingleton().CrossContext();

            // Popup lifecycle signals. A listener anywhere can see when a popup is shown, when one
            // is dismissed, and when none remain open.
            injectionBinder.Bind<AllPopupsClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PopupDisplayedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PopupDismissedSignal>().ToSingleton().CrossContext();

            // Feature unlock and campaign notification signals. Like the others, they are
            // listen-only here.
            injectionBinder.Bind<PrivateTableUnlockedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChatUnlockedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShowCampaignNotificationSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<AgeVerificationSignal>().ToSingleton().CrossContext();

            // The generic, player and opponent emoticon signals are kept as separate singletons,
            // so a listener on one does not receive dispatches made on another.
            injectionBinder.Bind<AnimatedEmoticonSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PlayerEmoticonSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<OpponentEmoticonSignal>().ToSingleton().CrossContext();

            // One shared instance, so every listener hears the same pause notification.
            injectionBinder.Bind<ApplicationPausedSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<TutorialEndSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<EditorTestSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<FriendsReceivedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<FacebookInvitableFriendsReceivedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<JoinFriendTableErrorSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<PlaySendFriendshipSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PermissionResultSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<HidePrivateTableUISignal>().ToSingleton().CrossContext();

            // Quest event signals for the event itself, spins, completion and the hourly tick. The
            // matching request and response signals are keyed in PrepareCommandBinder instead.
            injectionBinder.Bind<QuestEventSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuestEventSpinSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuestEventCompleteSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuestEventHourlySignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<HowToPlayActivatedSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<ShowQuestEventNotificationSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<DailyBonusSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<GameStartPopupToggledSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LeaveConfirmPopupNoButtonPressedSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<UserAgreementResponseSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LockedFeaturesPurchaseFailedSignal>().ToSingleton().CrossContext();

            // Auto-sort tutorial, switch, blocked, unlocked and expired signals share single
            // instances across contexts.
            injectionBinder.Bind<DisplayAutoSortTutorialSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<AutoSortSwitchedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<AutoSortInteractionBlockedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<AutoSortUnlockedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<DisplayAutoSortExpiredSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<CampaignPopupDismissedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<CampaignCheckFailedSignal>().ToSingleton().CrossContext();

            // RewardedAdChipsClaimed does not follow the Signal suffix, but it is bound the same
            // way as the signals around it.
            injectionBinder.Bind<RewardedAdChipsClaimed>().ToSingleton().CrossContext();
            injectionBinder.Bind<AdDataUpdatedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChatBubbleToggleSignal>().ToSingleton().CrossContext();

            //Model Bindings
            injectionBinder.Bind<IAudioManager>().To<AudioManager>().ToSingleton().CrossContext();
            // Binding each model to its own type as a singleton gives one shared instance. State a
            // command writes is what every mediator and every child context reads.
            injectionBinder.Bind<AppModel>().To<AppModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<UserModel>().To<UserModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<GameModel>().To<GameModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<LobbyModel>().To<LobbyModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<SettingsModel>().To<SettingsModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<ProductModel>().To<ProductModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<CampaignModel>().To<CampaignModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<VideoAdModel>().To<VideoAdModel>().ToSingleton().CrossContext();

            // Concrete registration for the Google Play helper. BindAndroidThirdPartyAccount makes
            // a separate binding of the same type under the AndroidThirdPartyAccount key.
            injectionBinder.Bind<GooglePlayAccountHelper>().ToSingleton().CrossContext();
            // Bound to its own type as a singleton, the same as the models above.
            injectionBinder.Bind<TournamentModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<WellezoModel>().To<WellezoModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChestModel>().ToSingleton().CrossContext();

            //Service Bindings
            injectionBinder.Bind<IResponseFactory>().To<ResponseFactory>().ToSingleton().CrossContext();
            // ToValue binds an instance created right here, while the bindings are being mapped.
            // It already exists before any consumer asks for IEncryption, and every injection
            // receives that one object.
            injectionBinder.Bind<IEncryption>().ToValue(new PeakEncryption(encryptionKey)).ToSingleton().CrossContext();

            //Utility Bindings
            injectionBinder.Bind<IPopupManager>().To<PopupManager>().ToSingleton().CrossContext();
            // A single shared CoroutineChain, so every injector of it works with the same object.
            injectionBinder.Bind<CoroutineChain>().To<CoroutineChain>().ToSingleton().CrossContext();
            injectionBinder.Bind<FeedbackHelper>().To<FeedbackHelper>().ToSingleton().CrossContext();
            injectionBinder.Bind<PictureUtil>().To<PictureUtil>().ToSingleton().CrossContext();
            injectionBinder.Bind<ScreenshotUtil>().To<ScreenshotUtil>().ToSingleton().CrossContext();
            // One time bonus manager behind its interface, shared across contexts.
            injectionBinder.Bind<ITimeBonusManager>().To<TimeBonusManager>().ToSingleton().CrossContext();

            injectionBinder.Bind<LoadingWidgetController>().To<LoadingWidgetController>().ToSingleton().CrossContext();
            injectionBinder.Bind<TransparentBackgroundController>().To<TransparentBackgroundController>().ToSingleton().CrossContext();


            // The billing helper is a singleton. The payment service helper on the next line is
            // not.
            injectionBinder.Bind<IBillingLibraryHelper>().To<BillingLibraryHelper>().ToSingleton().CrossContext();
            // This binding has no ToSingleton, so every injection point receives a fresh instance,
            // and no state is shared between the classes that inject it.
            injectionBinder.Bind<IPaymentServiceHelper>().To<PaymentServiceHelper>().CrossContext();
            injectionBinder.Bind<INotificationManager> ().To<NotificationManager>().ToSingleton().CrossContext();
            injectionBinder.Bind<IUserInput>().To<UserInput>().ToSingleton().CrossContext();
            injectionBinder.Bind<IAnalyticsService>().To<AnalyticsService>().ToSingleton().CrossContext();
            injectionBinder.Bind<INotificationService>().To<NotificationService>().ToSingleton().CrossContext();

            // Also has no ToSingleton, so each injection gets its own LocalNotificationHelper.
            injectionBinder.Bind<LocalNotificationHelper>().To<LocalNotificationHelper>().CrossContext();
            // Bound without CrossContext. Only injections resolved in this context see it, and a
            // child context would need its own binding to inject HandheldInterface.
            injectionBinder.Bind<HandheldInterface> ().To<HandheldImpl> ().ToSingleton();
            injectionBinder.Bind<InboxHelper>().To<InboxHelper>().ToSingleton().CrossContext();
            injectionBinder.Bind<IOneSignal>().To<OneSignalImpl>().ToSingleton().CrossContext();
            injectionBinder.Bind<FacebookHelper>().To<FacebookHelper>().ToSingleton().CrossContext();
            injectionBinder.Bind<ShareHelper>().To<ShareHelper>().ToSingleton().CrossContext();
            // The leaderboard service, web view popup and deep link manager bindings below lack
            // ToSingleton, so each injection point gets a new instance.
            injectionBinder.Bind<ILeaderboardService>().To<LeaderboardService>().CrossContext();
            injectionBinder.Bind<IWebViewPopup>().To<WebViewPopup>().CrossContext();
            // WebViewPopups is a singleton, unlike the per-injection IWebViewPopup bound just
            // above it.
            injectionBinder.Bind<WebViewPopups>().To<WebViewPopups>().ToSingleton().CrossContext();
            injectionBinder.Bind<IDeepLinkManager>().To<DeepLinkManager>().CrossContext();
            injectionBinder.Bind<OneSignalManager>().To<OneSignalManager>().ToSingleton().CrossContext();
            injectionBinder.Bind<RewardedAdManager>().To<RewardedAdManager>().ToSingleton().CrossContext();

            injectionBinder.Bind<ExclusiveOfferManager>().To<ExclusiveOfferManager>().ToSingleton().CrossContext();
            injectionBinder.Bind<PausedPlayerHandler>().To<PausedPlayerHandler>().ToSingleton().CrossContext();

            //Http Service Bindings
            injectionBinder.Bind<IHttpClient>().To<WWWHttpClient>().ToSingleton().CrossContext();
            injectionBinder.Bind<IFacebookService>().To<FacebookService>().ToSingleton().CrossContext();

            //Texture Service Bindings
            injectionBinder.Bind<IMemoryCache<Texture2DWrapper>>().To<LruCache<Texture2DWrapper>>().ToSingleton().CrossContext();
            // The image repository and texture request client are singletons alongside the shared
            // cache above.
            injectionBinder.Bind<IImageRepository>().To<ImageRepository>().ToSingleton().CrossContext();
            injectionBinder.Bind<TextureRequestClient>().To<TextureRequestClient>().ToSingleton().CrossContext();

            // Legal compliance helpers
            injectionBinder.Bind<GdprWebViewHelper>().ToSingleton().CrossContext();

            //Analytics
            injectionBinder.Bind<ZTrackHelper>().ToSingleton().CrossContext();
            injectionBinder.Bind<FeaturesAnalytics>().ToSingleton().CrossContext();
            injectionBinder.Bind<QuestEventAnalytics>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxAnalytics>().ToSingleton().CrossContext();
            injectionBinder.Bind<SettingsAnalytics>().ToSingleton().CrossContext();
            injectionBinder.Bind<PurchaseAnalytics>().ToSingleton().CrossContext();
            injectionBinder.Bind<FirstUserAnalytics>().ToSingleton().CrossContext();

            //Vibration
            VibrationManager vibrationManager = new VibrationManager();
            // ToValue without CrossContext, so only this context resolves VibrationManager; child
            // contexts do not see this binding.
            injectionBinder.Bind<VibrationManager>().ToValue(vibrationManager);
            // Fills the manager's injected members now. That resolution uses only the bindings
            // made so far in this method, so anything it injects must be bound above this point.
            injectionBinder.injector.Inject(vibrationManager);

            // Util
            injectionBinder.Bind<Util.IPermissionHelper>().To<Assets.Scripts.Util.PermissionHelper>().ToSingleton().CrossContext();
            // One device support helper behind its interface, shared across contexts.
            injectionBinder.Bind<Util.IDeviceSupportHelper>().To<DeviceSupportHelper>().ToSingleton().CrossContext();

            // The chat helper is a shared singleton. The player, opponent and display chat signals
            // that follow are listen-only singletons.
            injectionBinder.Bind<ChatHelper>().To<ChatHelper>().ToSingleton().CrossContext();

            injectionBinder.Bind<PlayerChatSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<OpponentChatSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<DisplayEmoticonChatSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<DisplayTextChatSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<OpponentReadyTextChatSignal>().ToSingleton().CrossContext();

            //Scene management
            injectionBinder.Bind<ISceneManager>().To<UnitySceneManager>().CrossContext ();
            injectionBinder.Bind<IResources>().To<UnityResources>().CrossContext ();
            
            // Help Button
            injectionBinder.Bind<DisplayHelpViewSignal>().ToSingleton().CrossContext();
            
            //Video Ads
            injectionBinder.Bind<RewardedAdClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<RewardedAdCompletedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<AddVideoRewardOfferSignal>().ToSingleton().CrossContext();

            // One vendor id helper, shared across contexts.
            injectionBinder.Bind<VendorIdHelper>().To<VendorIdHelper>().ToSingleton().CrossContext();
            
            //Wheel of Fortune
            injectionBinder.Bind<WheelOfFortuneButtonPressedSignal>().ToSingleton().CrossContext();

            //Push Notifications
            injectionBinder.Bind<ShowPushNotificationListSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PushNotificationListResponseSignal>().ToSingleton().CrossContext();

            // Turkey - simultaneous start
            injectionBinder.Bind<OpponentReadyToStartSignal>().ToSingleton().CrossContext();

            //Tournament
            injectionBinder.Bind<TournamentJoinSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentLeaveSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentStartSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentCancelSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentInfoSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentWillNotContinueSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentErrorSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentPlayNowCancelSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentClaimGiftSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentTimeExpiredSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentAnalytics>().ToSingleton().CrossContext();

            // More tournament signals, covering continue, profile, play now, buying lives, friends
            // and the mask overlay, all as shared single instances.
            injectionBinder.Bind<TournamentChanceToContinueSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentProfilePressedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentPlayNowSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentBuyLivesWaitForAnimationSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentBuyLivesPopupLifetimeSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentFriendSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentShowMask>().ToSingleton().CrossContext();
            injectionBinder.Bind<TournamentHideMask>().ToSingleton().CrossContext();

            //Chest
            injectionBinder.Bind<ChestOpenSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChestUpdateSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChestInfoSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChestActivateSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChestAnalytics>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChestPanelToggledSignal>().ToSingleton().CrossContext();

            //Wellezo Gifts
            injectionBinder.Bind<GiftManager>().ToSingleton().CrossContext();
            injectionBinder.Bind<GiftErrorSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<GiftGainedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<GiftReceivedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<GiftSetTableVisibilitySignal>().ToSingleton().CrossContext();

            //WinStreak
            injectionBinder.Bind<WinStreakAnalytics>().ToSingleton().CrossContext();
            injectionBinder.Bind<WinStreakRecoverSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<WinStreakDataUpdateSignal>().ToSingleton().CrossContext();

            //Guest Authentication Optimizations
            injectionBinder.Bind<GuestAuthenticationCompletedSignal>().ToSingleton().CrossContext();

            //Top slider
            injectionBinder.Bind<TopSliderOpeningSignal>().ToSingleton().CrossContext();

            //Turnkey
            injectionBinder.Bind<FeatureUnlockProcessStartedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<BuyCoinsWidgetManuallyClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<BuyCoinsManuallyClosedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<CloseBuyCoinsWidgetSignal>().ToSingleton().CrossContext();

            //Wellezo Profile Crown & Flag
            injectionBinder.Bind<ChangeCrownDisplaySignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ChangeFlagDisplaySignal>().ToSingleton().CrossContext();

            //Ban User GDPR
            injectionBinder.Bind<LoginFailedBecauseOfBanSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<WellezoPinResponseSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<UserFeaturesUpdatedSignal>().ToSingleton().CrossContext();

            //Inbox Messaging
            injectionBinder.Bind<InboxMessageModel>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxMessageThreadSelectedSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxMessageThreadContentAvailableSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxMessageStartNewThreadSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<InboxMessageModelAvailableSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxMessageReceiveSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxMessageCountResponseSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<InboxMessageTabCountUpdateSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<PrivateMessageUnlockedSignal>().ToSingleton().CrossContext();

            //ZTrack
            injectionBinder.Bind<IZTrackManager>().To<ZTrackManager>().ToSingleton().CrossContext();

            //  Android Platform Services
            //  Each android market platform shares the same account interface.
            BindAndroidThirdPartyAccount();
        }

        /// <summary>
        /// Chooses the implementation behind AndroidThirdPartyAccount. Every branch binds it, so
        /// the key can be resolved on any build, not only on Android.
        /// </summary>
        private void BindAndroidThirdPartyAccount()
        {
            // On Android the market decides the implementation. Any other platform falls through
            // to the default branch.
            if(BuildInfo.isAndroid())
            {
                if(BuildInfo.isAmazonMarket())
                {
                    // An Android build for the Amazon market gets the GameCircle account
                    // implementation.
                    injectionBinder.Bind<AndroidThirdPartyAccount>().To<AmazonGameCircleAccount>().ToSingleton().CrossContext();
                }
                else 
                {
                    // Any other Android market gets the Google Play helper.
                    injectionBinder.Bind<AndroidThirdPartyAccount>().To<GooglePlayAccountHelper>().ToSingleton().CrossContext();
                }
            }else{
                //set default first! 
                injectionBinder.Bind<AndroidThirdPartyAccount>().To<GooglePlayAccountHelper>().ToSingleton().CrossContext();
            }
            
        }
        
        /// <summary>
        /// Keys every command by a signal. A plain To binding runs its command when the signal is
        /// dispatched. InSequence bindings run their commands one after another: a command that
        /// retains itself holds the chain until it releases, and one that fails stops every command
        /// after it.
        /// </summary>
        private void PrepareCommandBinder()
        {
            // Once removes this binding after its first dispatch, which is the dispatch in Start.
            commandBinder.Bind<StartAppSignal> ().InSequence().To<StartAppCommand> ().Once ();
            // From here, each signal runs a single command with no sequencing.
            commandBinder.Bind<AddFriendRequestSignal>().To<AddFriendRequestCommand>();
            commandBinder.Bind<AutoPickRoomRequestSignal>().To<AutoPickRoomRequestCommand>();
            commandBinder.Bind<AutoPickRoomResponseSignal>().To<AutoPickRoomResponseCommand>();
            commandBinder.Bind<ChatRequestSignal>().To<ChatRequestCommand>();
            commandBinder.Bind<ChatResponseSignal>().To<ChatResponseCommand>();
            commandBinder.Bind<CreateTableResponseSignal>().To<CreateTableResponseCommand>();
            commandBinder.Bind<DeckFinishResponseSignal>().To<DeckFinishResponseCommand>();
            commandBinder.Bind<DisplayGameEndPopupSignal>().To<DisplayGameEndPopupCommand>();
            commandBinder.Bind<EmoticonRequestSignal>().To<EmoticonRequestCommand>();
            commandBinder.Bind<EmoticonResponseSignal>().To<EmoticonResponseCommand>();
            commandBinder.Bind<EndGameResponseSignal>().To<EndGameResponseCommand>();
            commandBinder.Bind<FeatureUpdateResponseSignal>().To<FeatureUpdateResponseCommand>();
            commandBinder.Bind<FriendStatusChangeResponseSignal>().To<FriendStatusChangeResponseCommand>();
            commandBinder.Bind<GetFriendsRequestSignal>().To<GetFriendsRequestCommand>();
            commandBinder.Bind<GetFriendsResponseSignal>().To<GetFriendsResponseCommand>();
            commandBinder.Bind<GetOnlineFriendsResponseSignal>().To<GetOnlineFriendsResponseCommand>();
            commandBinder.Bind<InboxCountRequestSignal>().To<InboxCountRequestCommand>();
            commandBinder.Bind<InboxCountResponseSignal>().To<InboxCountResponseCommand>();
            commandBinder.Bind<InboxRequestSignal>().To<InboxRequestCommand>();
            commandBinder.Bind<IncomingFriendshipReplyRequestSignal>().To<IncomingFriendshipReplyRequestCommand>();
            commandBinder.Bind<IncomingFriendshipResponseSignal>().To<IncomingFriendshipResponseCommand>();
            commandBinder.Bind<InvitableUserListRequestSignal>().To<InvitableUserListRequestCommand>();
            commandBinder.Bind<InvitableUserListResponseSignal>().To<InvitableUserListResponseCommand>();
            commandBinder.Bind<InviteUserRequestSignal>().To<InviteUserRequestCommand>();
            // The invite response runs ChallengeCommand, not a command named after the signal.
            commandBinder.Bind<InviteUserResponseSignal>().To<ChallengeCommand>();
            commandBinder.Bind<JoinFriendTableResponseSignal>().To<JoinFriendTableResponseCommand>();
            commandBinder.Bind<JoinTableResponseSignal>().To<JoinTableResponseCommand>();
            commandBinder.Bind<LeaveTableRequestSignal>().To<LeaveTableRequestCommand>();
            commandBinder.Bind<LeaveTableResponseSignal>().To<LeaveTableResponseCommand>();
            // LevelUpSignal runs HttpLevelUpNotifyCommand.
            commandBinder.Bind<LevelUpSignal>().To<HttpLevelUpNotifyCommand>();
            // This binding uses InSequence, so the commands run in order.
            // CreateTableRequestCommand waits for JoinRoomRequestCommand to finish, like
            // the same pair under LobbyCreateTableRequestSignal.
            commandBinder.Bind<LobbyCreatePrivateTableRequestSignal>()
                .InSequence()
                .To<JoinRoomRequestCommand>()
                .To<CreateTableRequestCommand>();
            commandBinder.Bind<OpenTutorialSignal>().To<OpenTutorialCommand>();
            commandBinder.Bind<PassRequestSignal>().To<PassRequestCommand>();
            commandBinder.Bind<PassResponseSignal>().To<PassResponseCommand>();
            commandBinder.Bind<PlayResponseSignal>().To<PlayResponseCommand>();
            commandBinder.Bind<ProcessDeepLinkDataSignal>().To<ProcessDeepLinkDataCommand>();
            commandBinder.Bind<RemoveFriendRequestSignal>().To<RemoveFriendRequestCommand>();
            commandBinder.Bind<RemoveFriendResponseSignal>().To<RemoveFriendResponseCommand>();
            commandBinder.Bind<RestartMessageResponseSignal>().To<RestartMessageResponseCommand>();
            commandBinder.Bind<RestoreGameRequestSignal>().To<RestoreGameRequestCommand>();
            commandBinder.Bind<RestoreGameResponseSignal>().To<RestoreGameResponseCommand>();
            commandBinder.Bind<RoundFinishResponseSignal>().To<RoundFinishResponseCommand>();
            commandBinder.Bind<SentFriendshipResponseSignal>().To<SentFriendshipResponseCommand>();
            commandBinder.Bind<ShowGameStartPopupSignal>().To<ShowGameStartPopupCommand>();
            commandBinder.Bind<SocketDisconnectedSignal>().To<SocketDisconnectedCommand>();
            commandBinder.Bind<SpreadFreeCoinsSignal>().To<SpreadFreeCoinsCommand>();
            commandBinder.Bind<StartGameResponseSignal>().To<StartGameResponseCommand>();
            // Starting a purchase runs only PurchaseProductCommand. Verification and the follow-up
            // notify go through StartVerifyPurchasedProductSignal below.
            commandBinder.Bind<StartPurchaseProductSignal>().To<PurchaseProductCommand>();
            commandBinder.Bind<TimeBonusRequestSignal>().To<TimeBonusRequestCommand>();
            commandBinder.Bind<TimeBonusResponseSignal>().To<TimeBonusResponseCommand>();
            commandBinder.Bind<TurnChangeResponseSignal>().To<TurnChangeResponseCommand>();
            commandBinder.Bind<UserInfoChangeResponseSignal>().To<UserInfoChangeResponseCommand>();
            commandBinder.Bind<UserJoinedResponseSignal>().To<UserJoinedResponseCommand>();
            commandBinder.Bind<UserLeftResponseSignal>().To<UserLeftResponseCommand>();
            commandBinder.Bind<UserLogoutSignal>().To<UserLogoutCommand>();
            // UserProfileRequestSignal runs UserProfileReqeustCommand, spelled as the class is
            // declared.
            commandBinder.Bind<UserProfileRequestSignal>().To<UserProfileReqeustCommand>();
            commandBinder.Bind<UserProfileResponseSignal>().To<UserProfileResponseCommand>();
            commandBinder.Bind<UserSecondConnectionSignal>().To<UserSecondConnectionCommand>();

            // Reuses PresentCampaignCommand without FetchCampaignCommand, unlike
            // CheckCampaignSignal below, which fetches first.
            commandBinder.Bind<PresentBlockedCampaignSignal>().To<PresentCampaignCommand>();

            // Each quest request and response signal has its own command. QuestEventRequestCommand
            // also runs as one step of the post-login chain.
            commandBinder.Bind<QuestEventRequestSignal>().To<QuestEventRequestCommand>();
            commandBinder.Bind<QuestEventResponseSignal>().To<QuestEventResponseCommand>();
            commandBinder.Bind<QuestEventSpinRequestSignal>().To<QuestEventSpinRequestCommand>();
            commandBinder.Bind<QuestEventSpinResponseSignal>().To<QuestEventSpinResponseCommand>();
            commandBinder.Bind<QuestInfoRequestSignal>().To<QuestInfoRequestCommand>();
            commandBinder.Bind<QuestInfoResponseSignal>().To<QuestInfoResponseCommand>();
            // The wheel of fortune gift signal runs its own command.
            commandBinder.Bind<WheelOfFortuneGiftSignal>().To<WheelOfFortuneGiftCommand>();

            commandBinder.Bind<PushNotificationListRequestSignal>().To<PushNotificationListRequestCommand>();
            commandBinder.Bind<PushNotificationListSaveRequestSignal>().To<PushNotificationListSaveRequestCommand>();
            // QuerySpecialOffersCommand can be triggered alone here. It also runs as the third
            // step of the billing startup chain.
            commandBinder.Bind<QuerySpecialOffersSignal>().To<QuerySpecialOffersCommand>();
            commandBinder.Bind<UserAgreementRequestSignal>().To<UserAgreementRequestCommand>();

            // LockedFeaturesQueryCommand can be run alone here. It is also a step of the
            // post-login chain.
            commandBinder.Bind<LockedFeaturesQuerySignal>().To<LockedFeaturesQueryCommand>();
            commandBinder.Bind<LockedFeaturesBuySignal>().To<LockedFeaturesBuyCommand>();
            commandBinder.Bind<LockedFeaturesPurchasedSignal>().To<LockedFeaturesPurchasedCommand>();
            commandBinder.Bind<LockedFeaturesTriggerTrialSignal>().To<LockedFeaturesTriggerTrialCommand>();

            // The pin request signal runs WellezoPinCommand.
            commandBinder.Bind<WellezoPinRequestSignal>().To<WellezoPinCommand>();
            // The ad network query and the user features request each run a single command.
            commandBinder.Bind<GetAdNetworkSignal>().To<GetAdNetworkCommand>();
            
            commandBinder.Bind<GetUserFeaturesRequestSignal>().To<GetUserFeaturesCommand>();

            // Verification must finish before the purchase notify command runs. If verification
            // fails, the notify step is skipped.
            commandBinder.Bind<StartVerifyPurchasedProductSignal>()
                .InSequence()
                .To<VerifyPurchasedProductCommand>()
                .To<HttpPurchaseNotifyCommand>();

            // Joining the room comes first, so CreateTableRequestCommand runs only after
            // JoinRoomRequestCommand completes. This is the same pair as the private table binding
            // above.
            commandBinder.Bind<LobbyCreateTableRequestSignal>()
                .InSequence()
                .To<JoinRoomRequestCommand>()
                .To<CreateTableRequestCommand>();

            // Same join-first pattern, ending in PlayNowRequestCommand. PlayNowRequestSignal
            // further down runs PlayNowRequestCommand without joining a room first.
            commandBinder.Bind<LobbyPlayNowRequestSignal>()
                .InSequence()
                .To<JoinRoomRequestCommand>()
                .To<PlayNowRequestCommand>();

            // Billing starts in four ordered steps. The library is initialized, the inventory is
            // queried, special offers are queried, and only then are purchased products retried.
            commandBinder.Bind<StartBillingLibrarySignal>()
                .InSequence()
                .To<InitializeBillingLibraryCommand>()
                .To<QueryInventoryCommand>()
                .To<QuerySpecialOffersCommand>()
                .To<RetryPurchasedProductsCommand>();
            
            // Facebook login connects to Facebook, prepares login data, opens the socket, then
            // logs in over it. A failure at any step stops the rest.
            commandBinder.Bind<StartFacebookLoginSignal>()
                .InSequence()
                .To<FacebookConnectCommand>()
                .To<LoginDataCommand>()
                .To<SocketConnectCommand>()
                .To<SocketLoginCommand>();

            // Guest login runs the same login data, socket connect and socket login steps without
            // the Facebook connect. It ends with PlatformAuthenticationCommand, which runs only
            // after the socket login completes.
            commandBinder.Bind<StartGuestLoginSignal>()
                .InSequence()
                .To<LoginDataCommand>()
                .To<SocketConnectCommand>()
                .To<SocketLoginCommand>()
                .To<PlatformAuthenticationCommand>();

            // Eleven commands run in order after login, from fetching all gifts through saving
            // push data. Several of them, including the gift requests, the locked features query,
            // the quest request and the inbox count request, are also bound alone to their own
            // signals, so they can run outside this chain.
            commandBinder.Bind<StartPostLoginSignal>()
                .InSequence()
                .To<Wellezo.GinRummyPlus.Gifts.GiftGetAllRequestCommand>()
                .To<Wellezo.GinRummyPlus.Gifts.GiftGainedRequestCommand>()
                .To<FacebookRequestInfoCommand>()
                .To<LockedFeaturesQueryCommand>()
                .To<QuestEventRequestCommand>()
                .To<VideoAdModelRequestCommand>()
                .To<CustomWebPopupQueryCommand>()
                .To<DailyBonusRequestCommand>()
                .To<InboxCountRequestCommand>()
                .To<SendSuccessEventCommand>()
                .To<SavePushDataCommand>();
            
            // Guest authentication runs five ordered steps. It launches Google Play, gets device
            // ids for the Google id, gets users for those device ids, presents the users, and
            // saves the device id.
            commandBinder.Bind<StartGuestAuthenticationSignal>()
                .InSequence()
                .To<LaunchGooglePlayCommand>()
                .To<GetDeviceIdsByGoogleIdCommand>()
                .To<GetUsersByDeviceIdsCommand>()
                .To<PresentGooglePlayUsersCommand>()
                .To<SaveDeviceIdCommand>();

            // SaveDeviceIdCommand can also run alone, outside the guest authentication chain.
            commandBinder.Bind<SaveDeviceIdSignal>().To<SaveDeviceIdCommand>();
            
            // Reconnects with only the socket connect and login steps, leaving out
            // LoginDataCommand.
            commandBinder.Bind<StartReconnectSignal>()
                .InSequence()
                .To<SocketConnectCommand>()
                .To<SocketLoginCommand>();

            // Runs the same reconnect with LoginDataCommand first, matching the first three steps
            // of guest login.
            commandBinder.Bind<StartReconnectWithLoginDataSignal>()
                .InSequence()
                .To<LoginDataCommand>()
                .To<SocketConnectCommand>()
                .To<SocketLoginCommand>();

            // The campaign is fetched and then presented. If fetching fails, the present step does
            // not run.
            commandBinder.Bind<CheckCampaignSignal>()
                .InSequence()
                .To<FetchCampaignCommand>()
                .To<PresentCampaignCommand>();

            // Single command for showing a video ad to a banned user.
            commandBinder.Bind<ShowVideoAdForBannedUserSignal>()
                .To<ShowVideoAdForBannedUserCommand>();
            
            // The play now response and the feedback response each run a single command.
            commandBinder.Bind<PlayNowResponseSignal>().To<PlayNowResponseCommand>();
            
            commandBinder.Bind<FeedbackResponseSignal>().To<FeedbackResponseCommand>();

            // Runs the play now request alone, without the room join that
            // LobbyPlayNowRequestSignal puts first.
            commandBinder.Bind<PlayNowRequestSignal>().To<PlayNowRequestCommand>();
            
            // The cheat request signal runs CheatRequestCommand.
            commandBinder.Bind<CheatRequestSignal>().To<CheatRequestCommand>();

            // The response signal runs the command. OpponentReadyToStartSignal itself is
            // listen-only.
            commandBinder.Bind<OpponentReadyToStartResponseSignal>().To<OpponentReadyToStartCommand>();

            // Crown and flag display requests each run their own command.
            commandBinder.Bind<ChangeCrownDisplayRequestSignal>().To<ChangeCrownDisplayRequestCommand>();
            commandBinder.Bind<ChangeFlagDisplayRequestSignal>().To<ChangeFlagDisplayRequestCommand>();

            // Tournament request and response signals each map to one command. Some command names
            // drop the Response suffix, such as those for chance to continue and continue.
            commandBinder.Bind<TournamentJoinRequestSignal>().To<TournamentJoinRequestCommand>();
            commandBinder.Bind<TournamentJoinResponseSignal>().To<TournamentJoinResponseCommand>();
            commandBinder.Bind<TournamentLeaveRequestSignal>().To<TournamentLeaveRequestCommand>();
            commandBinder.Bind<TournamentLeaveResponseSignal>().To<TournamentLeaveResponseCommand>();
            commandBinder.Bind<TournamentStartRequestSignal>().To<TournamentStartRequestCommand>();
            commandBinder.Bind<TournamentStartResponseSignal>().To<TournamentStartResponseCommand>();
            commandBinder.Bind<TournamentCancelRequestSignal>().To<TournamentCancelRequestCommand>();
            commandBinder.Bind<TournamentCancelResponseSignal>().To<TournamentCancelResponseCommand>();
            commandBinder.Bind<TournamentPlayRequestSignal>().To<TournamentPlayRequestCommand>();
            commandBinder.Bind<TournamentInfoResponseSignal>().To<TournamentInfoResponseCommand>();
            commandBinder.Bind<TournamentChanceToContinueResponseSignal>().To<TournamentChanceToContinueCommand>();
            commandBinder.Bind<TournamentContinueResponseSignal>().To<TournamentContinueCommand>();
            commandBinder.Bind<TournamentActivateBuyLivesOnGoingSignal>().To<TournamentBuyLivesOnGoingCommand>();
            commandBinder.Bind<TournamentChanceToContinueRequestSignal>().To<TournamentChanceToContinueRequestCommand>();
            commandBinder.Bind<TournamentPlayNowCancelRequestSignal>().To<TournamentPlayNowCancelRequestCommand>();
            commandBinder.Bind<TournamentPlayNowCancelResponseSignal>().To<TournamentPlayNowCancelResponseCommand>();
            commandBinder.Bind<TournamentClaimGiftRequestSignal>().To<TournamentClaimGiftRequestCommand>();
            commandBinder.Bind<TournamentClaimGiftResponseSignal>().To<TournamentClaimGiftResponseCommand>();
            commandBinder.Bind<TournamentPlayNowResponseSignal>().To<TournamentPlayNowResponseCommand>();
            commandBinder.Bind<TournamentFriendRequestSignal>().To<TournamentFriendRequestCommand>();
            commandBinder.Bind<TournamentFriendResponseSignal>().To<TournamentFriendResponseCommand>();
            commandBinder.Bind<TournamentStartedResponseSignal>().To<TournamentStartedResponseCommand>();

            //Turnkey
            commandBinder.Bind<ChestOpenRequestSignal>().To<ChestOpenRequestCommand>();
            commandBinder.Bind<ChestOpenResponseSignal>().To<ChestOpenResponseCommand>();
            commandBinder.Bind<ChestUpdateResponseSignal>().To<ChestUpdateResponseCommand>();
            commandBinder.Bind<ChestActivateRequestSignal>().To<ChestActivateRequestCommand>();
            commandBinder.Bind<ChestActivateResponseSignal>().To<ChestActivateResponseCommand>();
            commandBinder.Bind<ChestInfoRequestSignal>().To<ChestInfoRequestCommand>();
            commandBinder.Bind<ChestInfoResponseSignal>().To<ChestInfoResponseCommand>();
            commandBinder.Bind<ChestErrorSignal>().To<ChestErrorCommand>();
            commandBinder.Bind<ChestWonResponseSignal>().To<ChestWonResponseCommand>();

            //Wellezo Gifts
            commandBinder.Bind<GiftGetAllRequestSignal>().To<GiftGetAllRequestCommand>();
            commandBinder.Bind<GiftGetAllResponseSignal>().To<GiftGetAllResponseCommand>();
            commandBinder.Bind<GiftSendRequestSignal>().To<GiftSendRequestCommand>();
            commandBinder.Bind<GiftSendResponseSignal>().To<GiftSendResponseCommand>();
            commandBinder.Bind<GiftGainedRequestSignal>().To<GiftGainedRequestCommand>();
            commandBinder.Bind<GiftGainedResponseSignal>().To<GiftGainedResponseCommand>();
            commandBinder.Bind<GiftReceivedResponseSignal>().To<GiftReceivedResponseCommand>();
            commandBinder.Bind<GiftRemoveRequestSignal>().To<GiftRemoveRequestCommand>();

            //WinStreak
            commandBinder.Bind<WinStreakShowRecoverResponseSignal>().To<WinStreakShowRecoverResponseCommand>();
            commandBinder.Bind<WinStreakRecoverRequestSignal>().To<WinStreakRecoverRequestCommand>();
            commandBinder.Bind<WinStreakRecoverResponseSignal>().To<WinStreakRecoverResponseCommand>();
            commandBinder.Bind<WinStreakDataUpdateResponseSignal>().To<WinStreakDataUpdateResponseCommand>();
            
            // Dismissing the daily bonus without watching an ad runs AdInsistCommand.
            commandBinder.Bind<DailyBonusDismissedWithoutAdSignal>().To<AdInsistCommand>();
            
            // new inbox messaging
            commandBinder.Bind<InboxMessageThreadsResponseSignal>().To<InboxMessageThreadsResponseCommand>();
            commandBinder.Bind<InboxMessageThreadContentResponseSignal>().To<InboxMessageThreadContentResponseCommand>();
            commandBinder.Bind<InboxMessageReceiveResponseSignal>().To<InboxMessageReceiveResponseCommand>();
            commandBinder.Bind<InboxMessageCountRequestSignal>().To<InboxMessageCountRequestCommand>();
            commandBinder.Bind<GetFriendsAndMessagesRequestSignal>().To<GetFriendsAndMessagesRequestCommand>();
        }
    }
}
