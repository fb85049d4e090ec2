/*
 * Tracks whether the device has a network by calling the given reachability function, once in the
 * constructor and then on a dispatcher timer that re-arms itself each time it fires. IsOnline
 * returns the cached answer from the last check and never calls the function itself.
 */
using System;
using UnityEngine;
using Wellezo.Core.Util;

namespace Wellezo.Core.Net
{
    /// <summary>
    /// Online while the reachability function reports a network, re-read every
    /// CheckIntervalSeconds once the periodic check has started.
    /// </summary>
    public class ReachabilityNetStatus : NetStatusBase
    {
        private readonly Func<NetworkReachability> reachability;
        private readonly NetSettings settings;
        private readonly IThreadDispatcher dispatcher;
        private ITimer timer;
        private bool isOnline;

        public ReachabilityNetStatus(Func<NetworkReachability> reachability, NetSettings settings, IThreadDispatcher dispatcher)
        {
            this.reachability = reachability;
            this.settings = settings;
            this.dispatcher = dispatcher;
            // Checks at construction, so IsOnline is already meaningful before StartPeriodicCheck
            // is called.
            Check();
        }

        public override bool IsOnline
        {
            get { return isOnline; }
        }

        public override void StartPeriodicCheck()
        {
            // A second call keeps the first timer rather than starting a parallel one.
            if (timer != null)
            {
                return;
            }
            timer = dispatcher.StartTimer(settings.CheckIntervalSeconds, OnTimer);
        }

        private void OnTimer()
        {
            Check();
            // With UnityThreadDispatcher a fired timer stays idle until it is restarted, so this
            // restart is what makes the check repeat.
            timer.RestartWithTime(TimeSpan.FromSeconds(settings.CheckIntervalSeconds));
        }

        private void Check()
        {
            // Any reachability other than NotReachable counts as online, whether over a local
            // network or carrier data.
            isOnline = reachability() != NetworkReachability.NotReachable;
        }
    }
}
