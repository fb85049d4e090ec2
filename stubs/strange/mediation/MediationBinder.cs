// Stand-in for StrangeIoC's MediationBinder: a registered view is injected; each mediator bound
// to its type is added to the view's GameObject, injected with the view, has its [ListensTo]
// methods added as listeners of their signals, and is told OnRegister.
using System;
using System.Collections.Generic;
using System.Reflection;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.signal.api;

namespace strange.extensions.mediation.impl
{
    public class MediationBinding : IMediationBinding
    {
        internal MediationBinding(Type viewType)
        {
            this.viewType = viewType;
        }

        internal Type viewType { get; private set; }
        internal readonly List<Type> mediatorTypes = new List<Type>();

        public IMediationBinding To<T>()
        {
            mediatorTypes.Add(typeof(T));
            return this;
        }

        public IMediationBinding ToMediator<T>()
        {
            return To<T>();
        }
    }

    public class MediationBinder : IMediationBinder
    {
        private readonly Dictionary<Type, MediationBinding> bindings = new Dictionary<Type, MediationBinding>();

        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        public IMediationBinding Bind<T>()
        {
            MediationBinding binding;
            if (!bindings.TryGetValue(typeof(T), out binding))
            {
                binding = new MediationBinding(typeof(T));
                bindings[typeof(T)] = binding;
            }
            return binding;
        }

        public IMediationBinding BindView<T>()
        {
            return Bind<T>();
        }

        internal void AddView(View view)
        {
            Injector injector = (Injector)injectionBinder.injector;
            injector.Inject(view);
            MediationBinding binding;
            if (!bindings.TryGetValue(view.GetType(), out binding))
            {
                return;
            }
            Dictionary<Type, object> viewValue = new Dictionary<Type, object>();
            viewValue[binding.viewType] = view;
            foreach (Type mediatorType in binding.mediatorTypes)
            {
                Mediator mediator = (Mediator)view.gameObject.AddComponent(mediatorType);
                injector.Inject(mediator, viewValue);
                AddSignalListeners(mediator);
                view.mediators.Add(mediator);
                mediator.OnRegister();
            }
        }

        internal void RemoveView(View view)
        {
            foreach (Mediator mediator in view.mediators)
            {
                foreach (KeyValuePair<IBaseSignal, Action<IBaseSignal, object[]>> listener in mediator.signalListeners)
                {
                    listener.Key.RemovePlainListener(listener.Value);
                }
                mediator.signalListeners.Clear();
                mediator.OnRemove();
            }
            view.mediators.Clear();
        }

        private void AddSignalListeners(Mediator mediator)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MethodInfo method in mediator.GetType().GetMethods(flags))
            {
                ListensToAttribute listensTo = (ListensToAttribute)method.GetCustomAttribute(typeof(ListensToAttribute), true);
                if (listensTo == null)
                {
                    continue;
                }
                IBaseSignal signal = (IBaseSignal)injectionBinder.GetInstance(listensTo.type);
                int count = method.GetParameters().Length;
                MethodInfo handler = method;
                Action<IBaseSignal, object[]> listener = (s, args) =>
                {
                    object[] used = new object[count];
                    Array.Copy(args, used, Math.Min(count, args.Length));
                    Injector.Call(handler, mediator, used);
                };
                signal.AddPlainListener(listener);
                mediator.signalListeners.Add(new KeyValuePair<IBaseSignal, Action<IBaseSignal, object[]>>(signal, listener));
            }
        }
    }
}
