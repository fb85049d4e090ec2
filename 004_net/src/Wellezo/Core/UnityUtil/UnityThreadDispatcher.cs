/*
 * Moves work onto the engine's main thread. A hidden GameObject's Runner calls Tick once a frame,
 * and Tick runs the queued actions, then fires due timers, then raises every heartbeat, in that
 * order. Only the action queue is locked. The timer and heartbeat lists are changed without a
 * lock, so StartTimer, GenerateHeartBeat and heartbeat disposal belong on the main thread.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil
{
    /// <summary>
    /// Runs work on the engine's main thread: invoked actions and due timers run in the Update of
    /// a hidden GameObject, and every heartbeat made here beats once a frame.
    /// </summary>
    public class UnityThreadDispatcher : IThreadDispatcher
    {
        private readonly object sync = new object();
        private readonly List<Action> pending = new List<Action>();
        private readonly List<Timer> timers = new List<Timer>();
        private readonly List<FrameHeartBeat> heartBeats = new List<FrameHeartBeat>();
        private readonly GameObject host;

        public UnityThreadDispatcher()
        {
            host = new GameObject("UnityThreadDispatcher");
            // Survives scene loads, so ticking does not stop when a scene changes.
            UnityEngine.Object.DontDestroyOnLoad(host);
            host.AddComponent<Runner>().dispatcher = this;
        }

        /// <summary>
        /// May be called from any thread; the action runs on the next frame.
        /// </summary>
        public void Invoke(Action action)
        {
            // The lock is needed because worker threads may add here while Tick is copying the
            // queue.
            lock (sync)
            {
                pending.Add(action);
            }
        }

        public ITimer StartTimer(float delaySeconds, Action action)
        {
            var timer = new Timer(action, delaySeconds);
            timers.Add(timer);
            return timer;
        }

        public IHeartBeat GenerateHeartBeat()
        {
            var heartBeat = new FrameHeartBeat(this);
            heartBeats.Add(heartBeat);
            return heartBeat;
        }

        public void Dispose()
        {
            UnityEngine.Object.Destroy(host);
        }

        private void Tick()
        {
            List<Action> actions;
            lock (sync)
            {
                // The queue is copied and cleared under the lock and run outside it, so an action
                // may Invoke again without blocking; such actions run on the next frame.
                actions = new List<Action>(pending);
                pending.Clear();
            }
            foreach (var action in actions)
            {
                action();
            }

            // realtimeSinceStartup ignores Time.timeScale, so timers keep running while the game
            // is paused.
            float now = Time.realtimeSinceStartup;
            // Iterating a copy lets a timer action start or cancel timers. A timer started here is
            // first considered on the next frame.
            foreach (var timer in timers.ToArray())
            {
                if (!timer.cancelled && now >= timer.dueTime)
                {
                    // A fired timer stays idle until it is restarted.
                    timer.dueTime = float.MaxValue;
                    // For example, a timer started at 10 s with a 5 s delay fires on the first
                    // frame at or after 15 s.
                    timer.action();
                }
            }
            // Only cancelled timers are removed. A fired timer that is never restarted or
            // cancelled stays in the list, idle.
            timers.RemoveAll(t => t.cancelled);

            // The copy lets a handler dispose its own heartbeat during the loop, as
            // UnityWebClient's request watcher does.
            foreach (var heartBeat in heartBeats.ToArray())
            {
                heartBeat.Raise();
            }
        }

        private class Runner : MonoBehaviour
        {
            public UnityThreadDispatcher dispatcher;

            private void Update()
            {
                dispatcher.Tick();
            }
        }

        private class Timer : ITimer
        {
            public readonly Action action;
            public float dueTime;
            public bool cancelled;

            public Timer(Action action, float delaySeconds)
            {
                this.action = action;
                dueTime = Time.realtimeSinceStartup + delaySeconds;
            }

            public void Cancel()
            {
                cancelled = true;
            }

            /// <summary>
            /// Measured from now. It also revives a fired timer, but it does not clear the
            /// cancelled flag.
            /// </summary>
            public void RestartWithTime(float newTime)
            {
                dueTime = Time.realtimeSinceStartup + newTime;
            }

            public void RestartWithTime(TimeSpan newTime)
            {
                RestartWithTime((float) newTime.TotalSeconds);
            }
        }

        private class FrameHeartBeat : IHeartBeat
        {
            private readonly UnityThreadDispatcher dispatcher;

            public FrameHeartBeat(UnityThreadDispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public event Action HeartBeat;

            public void Raise()
            {
                if (HeartBeat != null)
                {
                    HeartBeat();
                }
            }

            public void Dispose()
            {
                // Removal stops Raise from being called; the subscribed handlers are left
                // attached.
                dispatcher.heartBeats.Remove(this);
            }
        }
    }
}
