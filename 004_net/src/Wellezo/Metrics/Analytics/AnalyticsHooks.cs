/*
 * Exposes telemetry notifications as events, with an internal Raise method for each that code in
 * the same assembly calls to push game state to subscribers. Every Raise method follows the same
 * path. It passes the disposed flag to Preconditions.False and returns if that call returns false.
 * It does nothing when no handler is attached. Otherwise it builds a new event-args object and
 * invokes the handlers inside a try block that discards any exception. The only shared state is
 * mDisposed, which Dispose sets once; handlers stay attached afterward, but every guard reads the
 * flag.
 */
using System;

using Wellezo.Core.ErrorHandling;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Sends notifications about the game in relation to telemetry analysis.
    /// Subscribe to these events to channel game state to the analytics engine.
    /// Any of the sender methods may be called from any thread.
    /// </summary>
    public class AnalyticsHooks : AnalyticsHooksBase
    {
        /// <summary>
        /// Set by Dispose and read by the guard at the top of every Raise method. Nothing resets
        /// it, so disposal cannot be undone.
        /// </summary>
        private bool mDisposed;

        /// <summary>
        /// Creates no subscriptions, so every event starts with no handlers and Raise calls do
        /// nothing until someone subscribes.
        /// </summary>
        public AnalyticsHooks()
            : base()
        {
        }

        #region Events

        /// <summary>
        /// Overriding the abstract event with a field-like event gives this class its own backing
        /// delegate. That is why the Raise methods can test it for null and invoke it directly.
        /// </summary>
        public override event EventHandler<AppStartedEventArgs> AppStarted;

        internal void RaiseAppStarted()
        {
            // The disposed flag and a message naming this method go to Preconditions.False. The
            // raise proceeds only when that call returns true.
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseAppStarted()"))
                return;

            // Checking for handlers first means no args object is allocated when nobody has
            // subscribed.
            if (AppStarted != null)
            {
                // A handler that throws ends the multicast call, so handlers subscribed after it
                // do not run for this notification. The exception is swallowed and the caller
                // never sees it.
                try
                {
                    // Handlers run synchronously on the calling thread, in the order they were
                    // subscribed.
                    AppStarted(this, new AppStartedEventArgs());
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<AppShutdownEventArgs> AppShutdown;
        
        /// <summary>
        /// Uses the same guard, handler check and swallowed exceptions as RaiseAppStarted. The args
        /// carry no data, so subscribers learn only that shutdown was signalled.
        /// </summary>
        internal void RaiseAppShutdown()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseAppShutdown()"))
                return;

            if (AppShutdown != null)
            {
                try
                {
                    AppShutdown(this, new AppShutdownEventArgs());
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<AppPausedEventArgs> AppPaused;

        /// <summary>
        /// Pause and resume are separate events. Nothing here pairs them or rejects a resume that
        /// had no matching pause.
        /// </summary>
        internal void RaiseAppPaused()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseAppPaused()"))
                return;

            if (AppPaused != null)
            {
                try
                {
                    AppPaused(this, new AppPausedEventArgs());
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }
        
        public override event EventHandler<AppResumedEventArgs> AppResumed;

        internal void RaiseAppResumed()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseAppResumed()"))
                return;

            if (AppResumed != null)
            {
                try
                {
                    AppResumed(this, new AppResumedEventArgs());
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<UserAuthenticatedEventArgs> UserAuthenticated;

        /// <summary>
        /// Snid is written fully qualified because this file imports only System and
        /// Wellezo.Core.ErrorHandling. The value goes into UserAuthenticatedEventArgs unchanged.
        /// </summary>
        internal void RaiseUserAuthenticated(Wellezo.Core.Util.Snid snid)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseUserAuthenticated()"))
                return;

            if (UserAuthenticated != null)
            {
                try
                {
                    UserAuthenticated(this, new UserAuthenticatedEventArgs(snid));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<SetGameLanguageEventArgs> SetGameLanguage;

        /// <summary>
        /// The language string is forwarded without validation, so subscribers see exactly what the
        /// caller passed, including null.
        /// </summary>
        internal void RaiseSetGameLanguage(string inGameLanguage)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseSetGameLanguage()"))
                return;

            if (SetGameLanguage != null)
            {
                try
                {
                    SetGameLanguage(this, new SetGameLanguageEventArgs(inGameLanguage));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<StartInteractiveEventArgs> StartInteractive;

        /// <summary>
        /// userData travels in StartInteractiveEventArgs. The matching stop raise carries no data,
        /// so a subscriber that must pair start with stop has to remember the start itself.
        /// </summary>
        internal void RaiseStartInteractive(string userData)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseStartInteractive()"))
                return;

            if (StartInteractive != null)
            {
                try
                {
                    StartInteractive(this, new StartInteractiveEventArgs(userData));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<StopInteractiveEventArgs> StopInteractive;

        /// <summary>
        /// Fires even if no StartInteractive came before it; this class does not enforce the order
        /// of start and stop.
        /// </summary>
        internal void RaiseStopInteractive()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseStopInteractive()"))
                return;

            if (StopInteractive != null)
            {
                try
                {
                    StopInteractive(this, new StopInteractiveEventArgs());
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<HeartBeatEventArgs> HeartBeat;

        /// <summary>
        /// Carries no timestamp, so any timing has to be taken by the subscriber when its handler
        /// runs.
        /// </summary>
        internal void RaiseHeartBeat()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseHeartBeat()"))
                return;

            if (HeartBeat != null)
            {
                try
                {
                    HeartBeat(this, new HeartBeatEventArgs());
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }
        
        public override event EventHandler<TrackFrameTimeEventArgs> TrackFrameTime;

        /// <summary>
        /// frameTimeInMs is passed through without a range check, so a negative or NaN value
        /// reaches subscribers as is.
        /// </summary>
        internal void RaiseTrackFrameTime(GamePhase gamePhase, string userData, double frameTimeInMs)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseTrackFrameTime()"))
                return;

            if (TrackFrameTime != null)
            {
                try
                {
                    TrackFrameTime(this, new TrackFrameTimeEventArgs(gamePhase, userData, frameTimeInMs));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }
        
        public override event EventHandler<RecordedEventArgs> RecordedEvent;

        /// <summary>
        /// Builds RecordedEventArgs without its last argument, so Discarded takes its default of
        /// false for every event raised here.
        /// </summary>
        internal void RaiseRecordedEvent(GamePhase gamePhase, string userData, string eventName, string eventUserData, TimeSpan duration)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseRecordedEvent()"))
                return;

            if (RecordedEvent != null)
            {
                try
                {
                    RecordedEvent(this, new RecordedEventArgs(gamePhase, userData, eventName, eventUserData, duration));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<DiscardedRecordedEventArgs> DiscardedRecordedEvent;

        /// <summary>
        /// Raised on its own event rather than on RecordedEvent, even though
        /// DiscardedRecordedEventArgs derives from RecordedEventArgs. Its constructor sets Duration
        /// to zero and Discarded to true.
        /// </summary>
        internal void RaiseDiscardedRecordedEvent(GamePhase gamePhase, string userData, string eventName, string eventUserData)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseDiscardedRecordedEvent()"))
                return;

            if (DiscardedRecordedEvent != null)
            {
                try
                {
                    DiscardedRecordedEvent(this, new DiscardedRecordedEventArgs(gamePhase, userData, eventName, eventUserData));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<CodeFlowEventArgs> CodeFlow;

        /// <summary>
        /// State and info both come from the caller, unlike RaiseMissingCodeFlow, whose args type
        /// fixes the state.
        /// </summary>
        internal void RaiseCodeFlow(GamePhase gamePhase, string userData, string codeFlowName, string codeFlowUserData, CodeFlowState state, string codeFlowInfo)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseCodeFlow()"))
                return;

            if (CodeFlow != null)
            {
                try
                {
                    CodeFlow(this, new CodeFlowEventArgs(gamePhase, userData, codeFlowName, codeFlowUserData, state, codeFlowInfo));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<MissingCodeFlowEventArgs> MissingCodeFlow;

        /// <summary>
        /// MissingCodeFlowEventArgs sets State to CodeFlowState.Missing and CodeFlowInfo to null,
        /// so subscribers reading CodeFlowInfo from this event must handle null.
        /// </summary>
        internal void RaiseMissingCodeFlow(GamePhase gamePhase, string userData, string codeFlowName, string codeFlowUserData)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseMissingCodeFlow()"))
                return;

            if (MissingCodeFlow != null)
            {
                try
                {
                    MissingCodeFlow(this, new MissingCodeFlowEventArgs(gamePhase, userData, codeFlowName, codeFlowUserData));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<SuccessfulPurchaseEventArgs> SuccessfulPurchase;

        /// <summary>
        /// The caller supplies all six values, including priceInUSD. Nothing here converts between
        /// currencies or checks that the amounts agree.
        /// </summary>
        internal void RaiseSuccessfulPurchase(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency, string gameCurrency, double amountOfGameCurrencyPurchased, double priceInUSD)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseSuccessfulPurchase()"))
                return;

            if (SuccessfulPurchase != null)
            {
                try
                {
                    SuccessfulPurchase(this, new SuccessfulPurchaseEventArgs(transactionInfo, localCurrency, priceInLocalCurrency, gameCurrency, amountOfGameCurrencyPurchased, priceInUSD));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }
        
        public override event EventHandler<RenewSessionEventArgs> RenewSession;

        /// <summary>
        /// The args record only whether the renewal happened offline. Subscribers need their own
        /// state for anything else about the session.
        /// </summary>
        internal void RaiseRenewSession(bool isOffline)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseRenewSession()"))
                return;

            if (RenewSession != null)
            {
                try
                {
                    RenewSession(this, new RenewSessionEventArgs(isOffline));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<CrashEventArgs> Crash;

        /// <summary>
        /// crashInfo is forwarded as given. Because handler exceptions are swallowed, a subscriber
        /// that fails while handling a crash report does so silently.
        /// </summary>
        internal void RaiseCrash(string crashInfo)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseCrash()"))
                return;

            if (Crash != null)
            {
                try
                {
                    Crash(this, new CrashEventArgs(crashInfo));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }
        
        public override event EventHandler<LevelUpEventArgs> LevelUp;

        /// <summary>
        /// level is a string, so nothing here checks that it is higher than an earlier level.
        /// </summary>
        internal void RaiseLevelUp(string level)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseLevelUp()"))
                return;

            if (LevelUp != null)
            {
                try
                {
                    LevelUp(this, new LevelUpEventArgs(level));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<FtueCompletedEventArgs> FtueCompleted;

        /// <summary>
        /// Carries no payload. Calling it more than once raises the event each time, since nothing
        /// records that it already fired.
        /// </summary>
        internal void RaiseFtueCompleted()
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseFtueCompleted()"))
                return;

            if (FtueCompleted != null)
            {
                try
                {
                    FtueCompleted(this, new FtueCompletedEventArgs());
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<TutorialCompletedEventArgs> TutorialCompleted;

        /// <summary>
        /// tutorialName is forwarded unchanged. Unlike FtueCompleted, this event lets subscribers
        /// tell several tutorials apart by name.
        /// </summary>
        internal void RaiseTutorialCompleted(string tutorialName)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseTutorialCompleted()"))
                return;

            if (TutorialCompleted != null)
            {
                try
                {
                    TutorialCompleted(this, new TutorialCompletedEventArgs(tutorialName));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<UserRegisteredEventArgs> UserRegistered;

        /// <summary>
        /// Forwards the Snid exactly as RaiseUserAuthenticated does, but on a separate event, so a
        /// subscriber to one does not receive the other.
        /// </summary>
        internal void RaiseUserRegistered(Wellezo.Core.Util.Snid snid)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseUserRegistered()"))
                return;

            if (UserRegistered != null)
            {
                try
                {
                    UserRegistered(this, new UserRegisteredEventArgs(snid));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<CountEventArgs> Count;

        /// <summary>
        /// The method is named RaiseCountPerformed although it raises the Count event. The
        /// parameters array is stored in the args by reference, so a handler that keeps the args
        /// sees any later changes the caller makes to the array.
        /// </summary>
        internal void RaiseCountPerformed(string counter, int value, string[] parameters)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseCountPerformed()"))
                return;

            if (Count != null)
            {
                try
                {
                    Count(this, new CountEventArgs(counter, value, parameters));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<GameActionEventArgs> GameAction;

        /// <summary>
        /// Has the same shape as RaiseCountPerformed, and the same by-reference parameters array.
        /// </summary>
        internal void RaiseGameAction(string gameAction, int value, string[] parameters)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseGameAction()"))
                return;

            // With no subscribers the game action is dropped silently, as with every other event
            // here.
            if (GameAction != null)
            {
                try
                {
                    GameAction(this, new GameActionEventArgs(gameAction, value, parameters));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<LocalNotificationScheduledEventArgs> LocalNotificationScheduled;

        /// <summary>
        /// utcDeliveryTime is passed on without its Kind being checked, so keeping it in UTC is the
        /// caller's responsibility.
        /// </summary>
        internal void RaiseLocalNotificationScheduled(string templateName, string notificationId, DateTime utcDeliveryTime)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseLocalNotificationScheduled()"))
                return;

            if (LocalNotificationScheduled != null)
            {
                try
                {
                    LocalNotificationScheduled(this, new LocalNotificationScheduledEventArgs(templateName, notificationId, utcDeliveryTime));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<LocalNotificationCanceledEventArgs> LocalNotificationCanceled;

        /// <summary>
        /// Cancellation carries only the two identifiers, unlike scheduling, which also carries the
        /// delivery time.
        /// </summary>
        internal void RaiseLocalNotificationCanceled(string templateName, string notificationId)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseLocalNotificationCanceled()"))
                return;

            if (LocalNotificationCanceled != null)
            {
                try
                {
                    LocalNotificationCanceled(this, new LocalNotificationCanceledEventArgs(templateName, notificationId));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<LocalNotificationClickedEventArgs> LocalNotificationClicked;

        /// <summary>
        /// Nothing ties a click to an earlier RaiseLocalNotificationScheduled, so clicks for ids
        /// that were never scheduled pass through unchanged.
        /// </summary>
        internal void RaiseLocalNotificationClicked(string templateName, string notificationId)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseLocalNotificationClicked()"))
                return;

            if (LocalNotificationClicked != null)
            {
                try
                {
                    LocalNotificationClicked(this, new LocalNotificationClickedEventArgs(templateName, notificationId));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<PushNotificationClickedEventArgs> PushNotificationClicked;

        /// <summary>
        /// Push clicks are identified only by sendKey, unlike local notifications, which carry a
        /// template name and an id.
        /// </summary>
        internal void RaisePushNotificationClicked(string sendKey)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaisePushNotificationClicked()"))
                return;

            if (PushNotificationClicked != null)
            {
                try
                {
                    PushNotificationClicked(this, new PushNotificationClickedEventArgs(sendKey));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        public override event EventHandler<GameEconomyActionEventArgs> GameEconomyAction;

        /// <summary>
        /// A null paidAmountIfMixedSpend reaches subscribers as null, and amount is not reconciled
        /// with balanceAfter here.
        /// </summary>
        internal void RaiseGameEconomyAction(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter, double? paidAmountIfMixedSpend)
        {
            if (!Preconditions.False(mDisposed, "AnalyticsHooks was already disposed when calling RaiseGameEconomyAction()"))
                return;

            if (GameEconomyAction != null)
            {
                try
                {
                    GameEconomyAction(this, new GameEconomyActionEventArgs(currency, categoryAndFeaturePath, gameEconomy, amount, balanceAfter, paidAmountIfMixedSpend));
                }
                catch (Exception)
                {
                    // Ignore subscriber errors
                }
            }
        }

        /// <summary>
        /// Ignores the disposing argument and releases nothing; it only sets mDisposed, and a
        /// second call returns at the first check. Event handlers are not cleared, so this object
        /// keeps its subscribers referenced.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (mDisposed)
                return;
            mDisposed = true;
        }

        #endregion
    }
}
