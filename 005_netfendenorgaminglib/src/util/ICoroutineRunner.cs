/*
 * Exposes Unity coroutine start and stop together with application lifecycle hooks: quit
 * listeners, pause and resume events, the paused flag and a nullable pause time.
 */
using System;
using System.Collections;
using UnityEngine;

namespace net.fendenor.gaminglib.util {
    public interface ICoroutineRunner {
        Coroutine startCoroutine(IEnumerator method);
        void stopCoroutine(IEnumerator method);
        void AddOnQuitListener(Action callback);
        void StopAllCoroutines();
        event Action OnPause;
        event Action OnResume;
        bool isApplicationPaused { get; }
        DateTime? applicationPauseTime { get; }
    }
}
