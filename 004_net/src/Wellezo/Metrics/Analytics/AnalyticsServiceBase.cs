/*
 * Declares the contract an analytics backend implements: lifecycle, session, purchase, economy,
 * notification, frame-time and counter events, reported mostly through abstract methods that
 * return bool. Convenience overloads fill in defaults and forward to the full abstract overload: a
 * value of 1, null user data, or a null mixed-spend amount. Subclasses therefore implement only
 * the full forms. Disposal follows the standard pattern: the public Dispose calls the protected
 * Dispose(true) and then suppresses finalization.
 */
using System;
using Wellezo.Core.Util;
using Wellezo.Metrics.Analytics.Adapters;

namespace Wellezo.Metrics.Analytics
{
    public abstract class AnalyticsServiceBase : IDisposable
    {
        public abstract string SessionId { get; }

        [Obsolete("Update the value in Settings instead.")]
        public abstract LogServiceBase LogServiceWrapper { get; set; }

        public abstract bool OnAppStarted();
        public abstract bool OnAppShutdown();
        public abstract bool OnUserAuthenticated(Snid snid);
        public abstract bool OnSetGameLanguage(string inGameLanguage);
        public abstract bool OnStartInteractive(string userData);

        /// <summary>
        /// Forwards null as userData, so implementations of the one-argument overload must accept a
        /// null string.
        /// </summary>
        public virtual bool OnStartInteractive()
        {
            return this.OnStartInteractive(null);
        }

        public abstract bool OnStopInteractive();

        [Obsolete("Please use the overload that takes the priceInUSD. You can get this value from SuccessfulPurchaseEventArgs.PriceInUSD")]
        public abstract bool OnSuccessfulPurchase(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency, string gameCurrency, double amountOfGameCurrencyPurchased);
        public abstract bool OnSuccessfulPurchase(TransactionInfo transactionInfo, string localCurrency, double priceInLocalCurrency, string gameCurrency, double amountOfGameCurrencyPurchased, double priceInUSD);

        public abstract bool OnRenewSession(bool isOffline);
        public abstract bool OnCrash(string crashInfo);
        public abstract bool OnLevelUp(string level);
        public abstract bool OnFtueCompleted();
        public abstract bool OnTutorialCompleted(string tutorialName);
        public abstract bool OnUserRegistered(Snid snid);
        public abstract bool Count(string counter, int value, params string[] parameters);

        /// <summary>
        /// Counts the action once. For example, OnGameAction("open", "a", "b") becomes
        /// OnGameAction("open", 1, ["a", "b"]).
        /// </summary>
        public virtual bool OnGameAction(string gameAction, params string[] parameters)
        {
            return this.OnGameAction(gameAction, 1, parameters);
        }

        /// <summary>
        /// Count("x", 5) binds to the abstract int overload, not this one. Count("x") binds here
        /// with an empty parameters array and a value of 1.
        /// </summary>
        public virtual bool Count(string counter, params string[] parameters)
        {
            return this.Count(counter, 1, parameters);
        }

        /// <summary>
        /// A single-argument call binds to this overload rather than the params one, so the
        /// implementation receives a null parameters array instead of an empty one.
        /// </summary>
        public virtual bool OnGameAction(string gameAction)
        {
            return this.OnGameAction(gameAction, 1, null);
        }
        public abstract bool OnGameAction(string gameAction, int value, params string[] parameters);
        public abstract bool OnLocalNotificationScheduled(string templateName, string notificationId, DateTime utcDeliveryTime);
        public abstract bool OnLocalNotificationCanceled(string templateName, string notificationId);
        public abstract bool OnLocalNotificationClicked(string templateName, string notificationId);
        public abstract bool OnPushNotificationClicked(string sendKey);
        public abstract bool OnGameEconomyAction(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter, double? paidAmountIfMixedSpend);

        /// <summary>
        /// Supplies null for paidAmountIfMixedSpend, so a plain spend or earn is reported without a
        /// paid portion.
        /// </summary>
        public virtual bool OnGameEconomyAction(string currency, string categoryAndFeaturePath, GameEconomy gameEconomy, double amount, double balanceAfter)
        {
            return this.OnGameEconomyAction(currency, categoryAndFeaturePath, gameEconomy, amount, balanceAfter, null);
        }

        [Obsolete("Use AnalyticsTelemetry.BeginRecordedEvent() instead.")]
        public abstract bool BeginRecordedEvent(string eventName, string eventUserData, out RecordedEventId eventId);

        [Obsolete("Use AnalyticsTelemetry.BeginRecordedEvent() instead.")]
        public virtual bool BeginRecordedEvent(string eventName, out RecordedEventId eventId)
        {
            return this.BeginRecordedEvent(eventName, null, out eventId);
        }

        [Obsolete("Use AnalyticsTelemetry.EndRecordedEvent() instead.")]
        public abstract bool EndRecordedEvent(RecordedEventId eventId);

        [Obsolete("Use AnalyticsTelemetry.OnRecordedEvent() instead.")]
        public abstract bool OnRecordedEvent(string eventName, string eventUserData, TimeSpan eventDuration);

        [Obsolete("Use AnalyticsTelemetry.OnRecordedEvent() instead.")]
        public virtual bool OnRecordedEvent(string eventName, TimeSpan eventDuration)
        {
            return this.OnRecordedEvent(eventName, null, eventDuration);
        }

        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// The default reports success without recording the flag. Subclasses that track offline
        /// state must override it.
        /// </summary>
        public virtual bool SetOfflineStatus(bool isOffline)
        {
            return true;
        }

        /// <summary>
        /// Dispose(true) tells the subclass that managed resources may be released.
        /// SuppressFinalize then stops any finalizer from running cleanup a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }   

        public abstract bool OnAppPaused();
        public abstract bool OnAppResumed();
        public abstract bool OnHeartBeat();
        public abstract bool DoTrackFrameTime(GamePhase phase, string userData, double frameTimeInMs);

        /// <summary>
        /// Forwards null userData, like the other convenience overloads.
        /// </summary>
        public virtual bool DoTrackFrameTime(GamePhase phase, double frameTimeInMs)
        {
            return this.DoTrackFrameTime(phase, null, frameTimeInMs);
        }
    }
}
