// Stand-in for StrangeIoC's signals: Signal with 0 to 3 arguments, listeners, one-time listeners,
// and the plain listeners through which commands and [ListensTo] methods hear a dispatch.
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;

namespace strange.extensions.signal.api
{
    public interface IBaseSignal
    {
        /// <summary>Hears every dispatch with its arguments (used for commands and [ListensTo]).</summary>
        void AddPlainListener(Action<IBaseSignal, object[]> listener);
        void RemovePlainListener(Action<IBaseSignal, object[]> listener);
        /// <summary>The types of the arguments, in order.</summary>
        Type[] GetTypes();
    }
}

namespace strange.extensions.signal.impl
{
    public abstract class BaseSignal : IBaseSignal
    {
        private readonly List<Action<IBaseSignal, object[]>> plainListeners = new List<Action<IBaseSignal, object[]>>();

        public void AddPlainListener(Action<IBaseSignal, object[]> listener)
        {
            if (!plainListeners.Contains(listener))
            {
                plainListeners.Add(listener);
            }
        }

        public void RemovePlainListener(Action<IBaseSignal, object[]> listener)
        {
            plainListeners.Remove(listener);
        }

        public abstract Type[] GetTypes();

        protected void DispatchToPlainListeners(object[] args)
        {
            foreach (Action<IBaseSignal, object[]> listener in plainListeners.ToArray())
            {
                listener(this, args);
            }
        }
    }

    /// <summary>Listeners of one delegate type; each is added once, one-time ones are dropped when called.</summary>
    internal class Listeners<TDelegate> where TDelegate : class
    {
        private readonly List<TDelegate> listeners = new List<TDelegate>();
        private readonly List<TDelegate> onceListeners = new List<TDelegate>();

        internal void Add(TDelegate listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        internal void AddOnce(TDelegate listener)
        {
            if (!onceListeners.Contains(listener))
            {
                onceListeners.Add(listener);
            }
        }

        internal void Remove(TDelegate listener)
        {
            listeners.Remove(listener);
            onceListeners.Remove(listener);
        }

        internal void Clear()
        {
            listeners.Clear();
            onceListeners.Clear();
        }

        internal List<TDelegate> TakeForDispatch()
        {
            List<TDelegate> all = new List<TDelegate>(listeners);
            all.AddRange(onceListeners);
            onceListeners.Clear();
            return all;
        }
    }

    public class Signal : BaseSignal
    {
        private readonly Listeners<Action> listeners = new Listeners<Action>();

        public void AddListener(Action listener) { listeners.Add(listener); }
        public void AddOnce(Action listener) { listeners.AddOnce(listener); }
        public void RemoveListener(Action listener) { listeners.Remove(listener); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public override Type[] GetTypes() { return new Type[0]; }

        public void Dispatch()
        {
            foreach (Action listener in listeners.TakeForDispatch())
            {
                listener();
            }
            DispatchToPlainListeners(new object[0]);
        }
    }

    public class Signal<T> : BaseSignal
    {
        private readonly Listeners<Action<T>> listeners = new Listeners<Action<T>>();

        public void AddListener(Action<T> listener) { listeners.Add(listener); }
        public void AddOnce(Action<T> listener) { listeners.AddOnce(listener); }
        public void RemoveListener(Action<T> listener) { listeners.Remove(listener); }
        public override Type[] GetTypes() { return new[] { typeof(T) }; }

        public void Dispatch(T arg1)
        {
            foreach (Action<T> listener in listeners.TakeForDispatch())
            {
                listener(arg1);
            }
            DispatchToPlainListeners(new object[] { arg1 });
        }
    }

    public class Signal<T, U> : BaseSignal
    {
        private readonly Listeners<Action<T, U>> listeners = new Listeners<Action<T, U>>();

        public void AddListener(Action<T, U> listener) { listeners.Add(listener); }
        public void AddOnce(Action<T, U> listener) { listeners.AddOnce(listener); }
        public void RemoveListener(Action<T, U> listener) { listeners.Remove(listener); }
        public override Type[] GetTypes() { return new[] { typeof(T), typeof(U) }; }

        public void Dispatch(T arg1, U arg2)
        {
            foreach (Action<T, U> listener in listeners.TakeForDispatch())
            {
                listener(arg1, arg2);
            }
            DispatchToPlainListeners(new object[] { arg1, arg2 });
        }
    }

    public class Signal<T, U, V> : BaseSignal
    {
        private readonly Listeners<Action<T, U, V>> listeners = new Listeners<Action<T, U, V>>();

        public void AddListener(Action<T, U, V> listener) { listeners.Add(listener); }
        public void AddOnce(Action<T, U, V> listener) { listeners.AddOnce(listener); }
        public void RemoveListener(Action<T, U, V> listener) { listeners.Remove(listener); }
        public void RemoveAllListeners() { listeners.Clear(); }
        public override Type[] GetTypes() { return new[] { typeof(T), typeof(U), typeof(V) }; }

        public void Dispatch(T arg1, U arg2, V arg3)
        {
            foreach (Action<T, U, V> listener in listeners.TakeForDispatch())
            {
                listener(arg1, arg2, arg3);
            }
            DispatchToPlainListeners(new object[] { arg1, arg2, arg3 });
        }
    }
}
