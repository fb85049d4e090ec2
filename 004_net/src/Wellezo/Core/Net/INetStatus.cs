/*
 * Obsolete contract for tracking online state, with events for changes and tasks for waiting on
 * connectivity or on the first check.
 */
using System;
using System.Threading.Tasks;

namespace Wellezo.Core.Net
{
    [Obsolete("Use NetStatusBase instead.")]
    public interface INetStatus : IDisposable
    {
        /// <summary>
        /// WentOnline, WentOffline and StatusChanged are separate events, so a handler subscribes
        /// only to the ones it needs.
        /// </summary>
        event EventHandler WentOnline;
        event EventHandler WentOffline;
        event EventHandler StatusChanged;
        event EventHandler ConnectionUpdated;
        event EventHandler FirstCheckPerformed;

        /// <summary>
        /// IsOnline has a setter, so callers can force the state as well as read it.
        /// </summary>
        bool IsOnline { get; set; }
        bool IsLagging { get; }

        Task WaitUntilOnline();

        /// <summary>
        /// The float overload takes a plain number as its timeout; the TimeSpan overload carries
        /// its unit explicitly.
        /// </summary>
        [Obsolete("Replaced by RunWhenOnline(Action<bool>, TimeSpan)")]
        Task RunWhenOnline(Action<bool> action, float timeout = 0f);
        Task RunWhenOnline(Action<bool> action, TimeSpan timeout);
        Task WaitForFirstCheck();
        [Obsolete("Replaced by WaitForFirstCheck.")]
        void AfterFirstCheckPerformed(Action<bool> action);
        /// <summary>
        /// Start and Stop form a pair that turns the repeating check on and off.
        /// </summary>
        void StartPeriodicCheck();
        void StopPeriodicCheck();
        [Obsolete("Replaced by NotifyRequestStarted(TimeSpan)")]
        void NotifyRequestStarted(float timeout);
        /// <summary>
        /// The NotifyRequest methods let request code report its starts, successes and errors into
        /// this status.
        /// </summary>
        void NotifyRequestStarted(TimeSpan timeout);
        void NotifyRequestSuccess();
        void NotifyRequestSuccess(WebRequestEventArgs args);
        void NotifyRequestError();
    }
}
