/*
 * Declares the abstract interface that an analytics tracking backend implements. Its logging calls
 * are grouped into eleven numbered event concepts, plus a call that flushes the queue. Most
 * concepts come as a pair of overloads, where the second adds a nullable clientDeviceTs or an
 * override start time, and every Log method takes an Action onSuccess callback. The only member
 * with a body is the nullable-activeTime overload of LogSession, which normalizes its argument and
 * forwards to the abstract non-nullable overload, so subclasses get that conversion without
 * writing it.
 */
using System;

namespace Wellezo.Metrics.Analytics.Adapters
{
    /// <summary>
    /// Holds no fields, so any queue, connection or batching state a backend needs lives entirely
    /// in its subclass.
    /// </summary>
    public abstract class TrackServiceBase
    {
        #region Event Concept 1: Count Event

        /// <summary>
        /// The null default for onSuccess applies only when the call is made through a reference
        /// typed as TrackServiceBase. C# takes optional values from the declared type at the call
        /// site, so an override's own default can differ.
        /// </summary>
        public abstract void LogCount(string counter, int value, Taxonomy taxonomy, string attribute, Action onSuccess = null);

        /// <summary>
        /// Here onSuccess has no default, so a caller who supplies overrideFromTime must also pass
        /// a callback argument, even if it is null.
        /// </summary>
        public abstract void LogCount(string counter, int value, Taxonomy taxonomy, DateTime overrideFromTime, string attribute, Action onSuccess);

        #endregion

        #region Event Concept 2: Level Event

        public abstract void LogLevel(string level, Action onSuccess);

        /// <summary>
        /// In each concept the nullable clientDeviceTs comes after onSuccess. Nothing in this class
        /// links the two overloads of a pair, so every subclass implements both separately.
        /// </summary>
        public abstract void LogLevel(string level, Action onSuccess, DateTime? clientDeviceTs);

        #endregion

        #region Event Concept 3: Message Event

        public abstract void LogMessage(string channel, string status, DateTime? clientDeviceTs, Taxonomy taxonomy, Action onSuccess);

        public abstract void LogMessageClick(string channel, string clickType, Taxonomy taxonomy, Action onSuccess);

        public abstract void LogMessageClick(string channel, string clickType, Taxonomy taxonomy, Action onSuccess, DateTime? clientDeviceTs);

        public abstract void LogMessageClickSendKey(string sendKey, string clickType, Action onSuccess);

        public abstract void LogMessageClickSendKey(string sendKey, string clickType, Action onSuccess, DateTime? clientDeviceTs);

        #endregion

        #region Event Concept 4: Install Event

        public abstract void LogInstall(string channel, Action onSuccess);

        public abstract void LogInstall(string channel, DateTime overrideFromTime, Action onSuccess);

        #endregion

        #region Event Concept 5: Event - Language event

        public abstract void LogLanguage(string language, bool isChanged, Taxonomy taxonomy, Action onSuccess);

        public abstract void LogLanguage(string language, bool isChanged, Taxonomy taxonomy, Action onSuccess, DateTime? clientDeviceTs);

        #endregion

        #region Event Concept 6: Event Session - Visit Info

        public abstract void LogVisit(string channel, bool isActive, Action onSuccess);

        public abstract void LogVisit(string channel, bool isActive, Action onSuccess, DateTime? clientDeviceTs, string appVersion = "");

        #endregion

        #region Event Concept 7: Event Session - Session Info

        /// <summary>
        /// Subclasses implement this overload. The nullable overload below calls it once it holds a
        /// concrete DateTime.
        /// </summary>
        public abstract void LogSession(DateTime startSession, DateTime endSession, DateTime activeTime, Taxonomy taxonomy, string attribute1, Action onSuccess);

        /// <param name="activeTime">
        /// Total active time during this session.
        /// On client-devices where real-time information of active time is not available, specify <code>null</code>.
        /// </param>
        public virtual void LogSession(DateTime startSession, DateTime endSession, DateTime? activeTime, Taxonomy taxonomy, string attribute1, Action onSuccess)
        {
            // Only activeTime is inspected here; startSession and endSession are forwarded without
            // being compared.
            if (activeTime == null)
            {
                // A missing active time becomes a DateTime of zero ticks tagged Utc. Overload
                // resolution picks the abstract DateTime overload because a non-nullable DateTime
                // argument matches it exactly, so this call does not recurse into the nullable
                // overload.
                LogSession(startSession, endSession, new DateTime(0L, DateTimeKind.Utc), taxonomy, attribute1, onSuccess);
            }
            else
            {
                // activeTime.Value keeps whatever Kind the caller set. Only the null case is
                // forced to Utc.
                LogSession(startSession, endSession, activeTime.Value, taxonomy, attribute1, onSuccess);
            }
        }

        /// <summary>
        /// This overload has no nullable-activeTime companion, so a caller passing clientDeviceTs
        /// must already hold a non-nullable activeTime.
        /// </summary>
        public abstract void LogSession(DateTime startSession, DateTime endSession, DateTime activeTime, Taxonomy taxonomy, string attribute1, Action onSuccess, DateTime? clientDeviceTs);

        #endregion

        #region Event Concept 8: Associate Event

        public abstract void LogAssociate(string attribute, string value, Taxonomy taxonomy, Action onSuccess);

        public abstract void LogAssociate(string attribute, string value, Taxonomy taxonomy, Action onSuccess, DateTime? clientDeviceTs);

        #endregion

        #region Event Concept 9: Event - Economy Event

        public abstract void LogEconomy(double amount1, string currency1, string currencyFlow, double totalAmount, double amount2, double amount3, Taxonomy taxonomy, Action onSuccess);

        public abstract void LogEconomy(double amount1, string currency1, string currencyFlow, double totalAmount, double amount2, double amount3, Taxonomy taxonomy, Action onSuccess, DateTime? clientDeviceTs);

        #endregion

        #region Event Concept 10: Payment Event

        public abstract void LogPayment(string transactionId, string currency1, double amount1, string currency2, double amount2, Action onSuccess);

        public abstract void LogPayment(string transactionId, string currency1, double amount1, string currency2, double amount2, Action onSuccess, DateTime? clientDeviceTs);

        #endregion

        #region Event Concept 11: Demographic Event - Initial DOB & GEN(implementation Only)

        public abstract void LogDemographic(Demographic demographic, Action onSuccess);

        public abstract void LogDemographic(Demographic demographic, Action onSuccess, DateTime? clientDeviceTs);

        #endregion

        /// <summary>
        /// Immediately initiates sending all queued messages.
        /// </summary>
        public abstract void SendImmediately();
    }
}
