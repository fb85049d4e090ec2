/*
 * Obsolete dispatcher that runs actions, starts delayed timers and creates heartbeats.
 */
using System;

namespace Wellezo.Core.Util
{
    [System.Obsolete("Use ThreadDispatcherBase instead.")]
    public interface IThreadDispatcher : IDisposable
    {
        void Invoke(Action action);
        /// <summary>
        /// The delay is a float named in seconds, and the returned ITimer controls the pending
        /// action.
        /// </summary>
        ITimer StartTimer(float delaySeconds, Action action);
        IHeartBeat GenerateHeartBeat();
    }
}
