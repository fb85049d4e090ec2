/*
 * Create builds the host GameObject and component. Unity then calls OnApplicationPause and
 * OnApplicationQuit on it, which update the pause flag and time before raising OnPause, OnResume
 * or the quit callbacks, so listeners can read both during the call.
 */
using System;
using System.Collections;
using UnityEngine;

namespace net.fendenor.gaminglib.util {

    /// <summary>
    /// Runs coroutines for classes that are not MonoBehaviours, and reports the application's
    /// pause, resume and quit. Lives on a GameObject of its own that survives scene loads.
    /// </summary>
    public class CoroutineRunner : MonoBehaviour, ICoroutineRunner {

        private Action onQuit;

        public event Action OnPause;
        public event Action OnResume;

        public bool isApplicationPaused { get; private set; }

        /// <summary>
        /// Local time of the latest pause; it is null before the first pause and is not cleared on
        /// resume.
        /// </summary>
        public DateTime? applicationPauseTime { get; private set; }

        /// <summary>
        /// Each call makes another GameObject, so two calls give two runners that both report pause
        /// and quit.
        /// </summary>
        public static CoroutineRunner Create() {
            var gameObject = new GameObject("CoroutineRunner");
            DontDestroyOnLoad(gameObject);
            return gameObject.AddComponent<CoroutineRunner>();
        }

        public Coroutine startCoroutine(IEnumerator method) {
            return StartCoroutine(method);
        }

        public void stopCoroutine(IEnumerator method) {
            StopCoroutine(method);
        }

        /// <summary>
        /// Callbacks only accumulate here, since nothing removes them, and on quit they run in the
        /// order they were added.
        /// </summary>
        public void AddOnQuitListener(Action callback) {
            onQuit += callback;
        }

        private void OnApplicationPause(bool paused) {
            isApplicationPaused = paused;
            if (paused) {
                applicationPauseTime = DateTime.Now;
                if (OnPause != null) {
                    OnPause();
                }
            } else if (OnResume != null) {
                OnResume();
            }
        }

        private void OnApplicationQuit() {
            if (onQuit != null) {
                onQuit();
            }
        }
    }
}
