/*
 * Declares the abstract contract for the telemetry notification events, together with the dispose
 * pattern. Every event is abstract, so a subclass must declare each one and decide how it is
 * raised; the base class keeps no state. Dispose() calls the abstract Dispose(bool) with true and
 * then suppresses finalization, so all cleanup logic lives in the subclass override.
 */
using System;

using Wellezo.Core.ErrorHandling;
using Wellezo.Core.Util;
using Wellezo.Core.Platform;

namespace Wellezo.Metrics.Analytics
{
    /// <summary>
    /// Defines an abstract contract for sending notifications about the game
    /// in relation to telemetry analysis.
    /// </summary>
    /// <remarks>
    /// Subscribe to these events to channel game state to the analytics engine.
    /// Any of the sender methods may be called from any thread.
    /// </remarks>
    public abstract class AnalyticsHooksBase : IDisposable
    {
        /// <summary>
        /// Abstract events have no backing field here. An override supplies the storage and the add
        /// and remove behavior, and raising is not part of this contract.
        /// </summary>
        public abstract event EventHandler<AppStartedEventArgs> AppStarted;

        public abstract event EventHandler<AppShutdownEventArgs> AppShutdown;

        public abstract event EventHandler<AppPausedEventArgs> AppPaused;

        public abstract event EventHandler<AppResumedEventArgs> AppResumed;

        public abstract event EventHandler<UserAuthenticatedEventArgs> UserAuthenticated;

        public abstract event EventHandler<SetGameLanguageEventArgs> SetGameLanguage;

        public abstract event EventHandler<StartInteractiveEventArgs> StartInteractive;

        public abstract event EventHandler<StopInteractiveEventArgs> StopInteractive;

        public abstract event EventHandler<HeartBeatEventArgs> HeartBeat;

        public abstract event EventHandler<TrackFrameTimeEventArgs> TrackFrameTime;

        public abstract event EventHandler<RecordedEventArgs> RecordedEvent;

        public abstract event EventHandler<DiscardedRecordedEventArgs> DiscardedRecordedEvent;

        public abstract event EventHandler<CodeFlowEventArgs> CodeFlow;

        public abstract event EventHandler<MissingCodeFlowEventArgs> MissingCodeFlow;

        public abstract event EventHandler<SuccessfulPurchaseEventArgs> SuccessfulPurchase;

        public abstract event EventHandler<RenewSessionEventArgs> RenewSession;

        public abstract event EventHandler<CrashEventArgs> Crash;

        public abstract event EventHandler<LevelUpEventArgs> LevelUp;

        public abstract event EventHandler<FtueCompletedEventArgs> FtueCompleted;

        public abstract event EventHandler<TutorialCompletedEventArgs> TutorialCompleted;

        public abstract event EventHandler<UserRegisteredEventArgs> UserRegistered;

        public abstract event EventHandler<CountEventArgs> Count;

        public abstract event EventHandler<GameActionEventArgs> GameAction;

        public abstract event EventHandler<LocalNotificationScheduledEventArgs> LocalNotificationScheduled;

        public abstract event EventHandler<LocalNotificationCanceledEventArgs> LocalNotificationCanceled;

        public abstract event EventHandler<LocalNotificationClickedEventArgs> LocalNotificationClicked;

        public abstract event EventHandler<PushNotificationClickedEventArgs> PushNotificationClicked;

        public abstract event EventHandler<GameEconomyActionEventArgs> GameEconomyAction;

        #region IDisposable

        /// <summary>
        /// Protected, so only subclasses can construct it; it does no work.
        /// </summary>
        protected AnalyticsHooksBase()
            : base()
        {
        }

        #region Dispose Pattern

        /// <summary>
        /// Receives true from Dispose(). No finalizer is declared here, so nothing in this class
        /// ever passes false.
        /// </summary>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Non-virtual, so subclasses change disposal only through Dispose(bool). Repeated calls
        /// forward every time, and handling a repeat falls to the override.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Runs after cleanup, so a finalizer added by a subclass does not run again for an
            // object that was already disposed.
            System.GC.SuppressFinalize(this);
        }

        #endregion

        #endregion
    }
}
