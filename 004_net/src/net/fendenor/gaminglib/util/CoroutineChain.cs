/*
 * Builds an ordered list of coroutine records and hands each record's coroutine to a ChainDelegate
 * that returns a Coroutine handle. CoroutineRepeater walks the list. For waited records it yields
 * the handle, so the enclosing coroutine pauses; parallel records are only launched. After the
 * walk it fires onFinish. The chain is also an IEnumerator that lazily creates the same repeater,
 * so it can be nested by yielding it. Stop sets a flag that is checked between records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.gaminglib.util {

    /// <summary>
    /// Runs queued records in order. Waited records block the next one; parallel records are
    /// started and passed at once. A coroutine that yields the chain itself runs it there and goes
    /// on when the chain ends.
    /// </summary>
    public class CoroutineChain : IEnumerator {

        private struct Record {
            public IEnumerator coroutine;
            /// <summary>
            /// True for Add(IEnumerator) and Delay records; false for action records and Parallel
            /// records.
            /// </summary>
            public bool wait;

            public Record(IEnumerator coroutine, bool wait) {
                this.coroutine = coroutine;
                this.wait = wait;
            }
        }

        private LinkedList<Record> list;

        private ChainDelegate chainDelegate;

        /// <summary>
        /// Read before each record, so a running record is allowed to end, then the loop exits and
        /// OnFinish still runs. The flag is never reset.
        /// </summary>
        private bool interrupt;

        public event Action onFinish;

        /// <summary>
        /// Created on the first MoveNext and cleared by Reset, so the chain can serve as its own
        /// IEnumerator.
        /// </summary>
        private IEnumerator repeater;

        public CoroutineChain(ChainDelegate chainDelegate) {
            list = new LinkedList<Record>();
            this.chainDelegate = chainDelegate;
        }

        public int RecordCount { get { return list.Count; } }

        public static CoroutineChain StartChain(ChainDelegate chainDelegate) {
            return new CoroutineChain(chainDelegate);
        }

        public static CoroutineChain StartChain(ICoroutineRunner runner) {
            return StartChain(runner.startCoroutine);
        }

        public CoroutineChain Add(Action action) {
            list.AddLast(new Record(ActionCoroutine(action), false));
            return this;
        }

        public CoroutineChain Add(IEnumerator coroutine) {
            list.AddLast(new Record(coroutine, true));
            return this;
        }

        public CoroutineChain Parallel(IEnumerator coroutine) {
            list.AddLast(new Record(coroutine, false));
            return this;
        }

        public CoroutineChain Link(CoroutineChain coroutineChain) {
            // Copies the other chain's records as they are now; records added to that chain later
            // are not seen here.
            var enumerator = coroutineChain.list.GetEnumerator();
            while (enumerator.MoveNext()) {
                list.AddLast(enumerator.Current);
            }
            return this;
        }

        public CoroutineChain Delay(float delay) {
            list.AddLast(new Record(DelayCoroutine(delay), true));
            return this;
        }

        public void Start() {
            chainDelegate(CoroutineRepeater());
        }

        /// <summary>
        /// Starts the chain like Start, and returns the coroutine so that a caller can wait for it.
        /// </summary>
        public Coroutine StartCoroutine() {
            return chainDelegate(CoroutineRepeater());
        }

        public void Stop() {
            interrupt = true;
        }

        private IEnumerator ActionCoroutine(Action action) {
            action();
            yield return null;
        }

        private IEnumerator DelayCoroutine(float delay) {
            // Negative delays are clamped to zero seconds.
            yield return new WaitForSeconds(Mathf.Max(0, delay));
        }

        private IEnumerator CoroutineRepeater() {
            // The LinkedList enumerator throws if records are added while the chain is running.
            var enumerator = list.GetEnumerator();
            while (enumerator.MoveNext() && !interrupt) {
                if (enumerator.Current.wait) {
                    // Yielding the handle makes the running coroutine resume only after this
                    // record ends. A parallel record is started without yielding, so the next
                    // record starts in the same step.
                    yield return chainDelegate(enumerator.Current.coroutine);
                } else {
                    chainDelegate(enumerator.Current.coroutine);
                }
            }
            OnFinish();
        }

        /// <summary>
        /// Fires the finish handlers; the chain calls it when its last record has started, and a
        /// caller that stops the chain may call it to run them anyway.
        /// </summary>
        public void OnFinish() {
            if (onFinish != null) {
                onFinish();
            }
            // Cleared so each handler fires at most once per subscription, even if the chain is
            // started again.
            onFinish = null;
        }

        public object Current {
            get { return repeater != null ? repeater.Current : null; }
        }

        public bool MoveNext() {
            if (repeater == null) {
                repeater = CoroutineRepeater();
            }
            return repeater.MoveNext();
        }

        public void Reset() {
            repeater = null;
        }

        public static CoroutineChain operator +(CoroutineChain chain, CoroutineChain other) {
            return chain.Link(other);
        }

        public static CoroutineChain operator +(CoroutineChain chain, Action action) {
            return chain.Add(action);
        }

        public static CoroutineChain operator +(CoroutineChain chain, IEnumerator coroutine) {
            return chain.Add(coroutine);
        }

        /// <summary>
        /// The minus operator adds a parallel record; it does not remove anything.
        /// </summary>
        public static CoroutineChain operator -(CoroutineChain chain, IEnumerator coroutine) {
            return chain.Parallel(coroutine);
        }

        public static CoroutineChain operator +(CoroutineChain chain, float delay) {
            return chain.Delay(delay);
        }

        public delegate Coroutine ChainDelegate(IEnumerator coroutine);
    }
}
