// Stand-in for StrangeIoC's injection binder: bindings of a type (optionally named) to a
// concrete type, a singleton or a value. Bindings marked CrossContext go to a store that every
// context shares, so the root context's singletons are the ones that later contexts get.
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;

namespace strange.extensions.injector.impl
{
    public class InjectionBinding : IInjectionBinding
    {
        private readonly InjectionBinder binder;

        internal InjectionBinding(InjectionBinder binder, Type key)
        {
            this.binder = binder;
            this.key = key;
        }

        internal Type key { get; private set; }
        internal object name { get; private set; }
        internal Type concreteType { get; private set; }
        internal bool hasValue { get; private set; }
        internal object value { get; set; }
        internal bool isSingleton { get; private set; }
        internal bool isCrossContext { get; private set; }

        public IInjectionBinding To<T>()
        {
            concreteType = typeof(T);
            return this;
        }

        public IInjectionBinding ToSingleton()
        {
            isSingleton = true;
            return this;
        }

        public IInjectionBinding ToValue(object value)
        {
            this.value = value;
            hasValue = true;
            return this;
        }

        public IInjectionBinding ToName(object name)
        {
            this.name = name;
            return this;
        }

        public IInjectionBinding CrossContext()
        {
            if (!isCrossContext)
            {
                isCrossContext = true;
                binder.MoveToCrossContext(this);
            }
            return this;
        }
    }

    /// <summary>The bindings of one context, or the cross-context ones that all contexts share.</summary>
    internal class BindingStore
    {
        private readonly List<InjectionBinding> bindings = new List<InjectionBinding>();

        internal void Add(InjectionBinding binding)
        {
            bindings.Add(binding);
        }

        internal bool Remove(InjectionBinding binding)
        {
            return bindings.Remove(binding);
        }

        // The latest binding of a key and name wins.
        internal InjectionBinding Find(Type key, object name)
        {
            for (int i = bindings.Count - 1; i >= 0; i--)
            {
                InjectionBinding binding = bindings[i];
                if (binding.key == key && Equals(binding.name, name))
                {
                    return binding;
                }
            }
            return null;
        }

        internal void RemoveAll(Type key, object name)
        {
            bindings.RemoveAll(b => b.key == key && Equals(b.name, name));
        }
    }

    public class InjectionBinder : ICrossContextInjectionBinder
    {
        private readonly BindingStore local = new BindingStore();
        private readonly Injector injectorImpl;

        /// <param name="crossContextStore">the store shared with the first context, or null for a new one</param>
        internal InjectionBinder(BindingStore crossContextStore)
        {
            crossContext = crossContextStore ?? new BindingStore();
            injectorImpl = new Injector(this);
        }

        public InjectionBinder() : this(null)
        {
        }

        internal BindingStore crossContext { get; private set; }

        public IInjector injector
        {
            get { return injectorImpl; }
        }

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public IInjectionBinding Bind(object key)
        {
            Type type = key as Type;
            if (type == null)
            {
                throw new InjectionException("Only types can be bound, not " + key);
            }
            InjectionBinding binding = new InjectionBinding(this, type);
            local.Add(binding);
            return binding;
        }

        public void Unbind<T>()
        {
            local.RemoveAll(typeof(T), null);
            crossContext.RemoveAll(typeof(T), null);
        }

        public IInjectionBinding GetBinding<T>()
        {
            return GetBinding(typeof(T));
        }

        public IInjectionBinding GetBinding(object key)
        {
            Type type = key as Type;
            return type == null ? null : Find(type, null);
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        public object GetInstance(Type type)
        {
            return GetInstance(type, null);
        }

        internal InjectionBinding Find(Type type, object name)
        {
            return local.Find(type, name) ?? crossContext.Find(type, name);
        }

        internal object GetInstance(Type type, object name)
        {
            InjectionBinding binding = Find(type, name);
            if (binding == null)
            {
                throw new InjectionException("No binding for " + type.FullName + (name == null ? "" : " named " + name));
            }
            // The value bound with ToValue comes back exactly as it was given and is never
            // injected here. StrangeIoC injects such a value the first time it is retrieved,
            // unless ToInject(false) was set.
            if (binding.hasValue)
            {
                return binding.value;
            }
            if (binding.isSingleton)
            {
                if (binding.value == null)
                {
                    // The singleton is stored before its own injection, so two singletons that
                    // inject each other both resolve.
                    injectorImpl.Create(binding.concreteType ?? binding.key, null, instance => binding.value = instance);
                }
                return binding.value;
            }
            return injectorImpl.Create(binding.concreteType ?? binding.key, null, null);
        }

        internal void MoveToCrossContext(InjectionBinding binding)
        {
            if (local.Remove(binding))
            {
                crossContext.Add(binding);
            }
        }
    }
}
