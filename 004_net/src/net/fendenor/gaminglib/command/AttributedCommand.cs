using System.Collections;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using strange.extensions.command.impl;
using UnityEngine;

namespace net.fendenor.gaminglib.command {

    /// <summary>
    /// Base of the retained commands. It gives them a logger and a coroutine runner, a timer that
    /// calls CommandTimeouted once its seconds run out, and a listener that calls
    /// SocketDisconnected while the socket drops. Subclasses clean up (StopTimer,
    /// StopListeningSocketChanges, Fail, Release) themselves.
    /// </summary>
    public class AttributedCommand : Command {

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public SocketStateChangeSignal socketStateChangeSignal { get; set; }

        [Inject]
        public SocketDisconnectedSignal socketDisconnectedSignal { get; set; }

        private IEnumerator timer;

        private bool listeningSocketChanges;

        /// <summary>
        /// True once the timer has run out, so callbacks that arrive later can be ignored.
        /// </summary>
        public bool IsTimeouted { get; private set; }

        /// <summary>
        /// Starts the timer, replacing one that is already running.
        /// </summary>
        public void StartTimer(float seconds) {
            StopTimer();
            IsTimeouted = false;
            timer = Timer(seconds);
            coroutineRunner.startCoroutine(timer);
        }

        /// <summary>
        /// Safe to call when no timer runs.
        /// </summary>
        public void StopTimer() {
            if (timer == null) {
                return;
            }
            coroutineRunner.stopCoroutine(timer);
            timer = null;
        }

        private IEnumerator Timer(float seconds) {
            yield return new WaitForSeconds(seconds);
            timer = null;
            IsTimeouted = true;
            CommandTimeouted();
        }

        /// <summary>
        /// Called when the timer runs out.
        /// </summary>
        public virtual void CommandTimeouted() {
            logger.W(GetType().Name + " timeouted.");
        }

        public void StartListeningSocketChanges() {
            if (listeningSocketChanges) {
                return;
            }
            listeningSocketChanges = true;
            socketDisconnectedSignal.AddListener(SocketDisconnected);
        }

        public void StopListeningSocketChanges() {
            if (!listeningSocketChanges) {
                return;
            }
            listeningSocketChanges = false;
            socketDisconnectedSignal.RemoveListener(SocketDisconnected);
        }

        /// <summary>
        /// Called with the socket's state when it disconnects while the command listens.
        /// </summary>
        public virtual void SocketDisconnected(SocketState state) {
        }
    }
}
