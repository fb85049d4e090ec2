using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Runs actions queued from any thread on the main thread, in its next Update. The instance
    /// is made on first use, which must be on the main thread.
    /// </summary>
    public class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;
        private readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();

        public static MainThreadDispatcher Instance()
        {
            if (instance == null)
            {
                var gameObject = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(gameObject);
                instance = gameObject.AddComponent<MainThreadDispatcher>();
            }
            return instance;
        }

        public void Enqueue(Action action)
        {
            actions.Enqueue(action);
        }

        private void Update()
        {
            Action action;
            while (actions.TryDequeue(out action))
            {
                action();
            }
        }
    }
}
