// Stand-in for StrangeIoC's contexts. Context: made with its view, it starts at once
// (addCoreComponents, mapBindings, then postBindings). CrossContext: owns the injection binder,
// whose CrossContext bindings are shared with the first context. MVCSContext: adds the command and
// mediation binders, hands registered views to mediation and, in postBindings, registers its own
// context view (so it is injected as the context starts, as StrangeIoC does). ContextView: the
// MonoBehaviour holding a context; removing it removes the context.
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.api
{
    public interface IContext
    {
        IContext Start();
        void AddView(object view);
        void RemoveView(object view);
        void OnRemove();
    }
}

namespace strange.extensions.context.impl
{
    public class Context : IContext
    {
        private static Context first;

        public Context(object view)
        {
            contextView = view;
            if (firstContext == null)
            {
                first = this;
            }
            Start();
        }

        /// <summary>The context that views with no ContextView above them register with; it holds the shared bindings.</summary>
        public static Context firstContext
        {
            get
            {
                // A first context whose engine view was destroyed is gone.
                UnityEngine.Object view = first == null ? null : first.contextView as UnityEngine.Object;
                if (first != null && first.contextView is UnityEngine.Object && view == null)
                {
                    first = null;
                }
                return first;
            }
        }

        /// <summary>The MonoBehaviour that made this context.</summary>
        public object contextView { get; set; }

        public virtual IContext Start()
        {
            addCoreComponents();
            mapBindings();
            postBindings();
            return this;
        }

        protected virtual void addCoreComponents()
        {
        }

        protected virtual void mapBindings()
        {
        }

        protected virtual void postBindings()
        {
        }

        public virtual void AddView(object view)
        {
        }

        public virtual void RemoveView(object view)
        {
        }

        public virtual void OnRemove()
        {
            if (first == this)
            {
                first = null;
            }
        }
    }

    public class CrossContext : Context
    {
        private ICrossContextInjectionBinder binder;

        public CrossContext(object view) : base(view)
        {
        }

        public ICrossContextInjectionBinder injectionBinder
        {
            get
            {
                if (binder == null)
                {
                    CrossContext root = firstContext as CrossContext;
                    binder = root == null || root == this
                        ? new InjectionBinder()
                        : new InjectionBinder(((InjectionBinder)root.injectionBinder).crossContext);
                }
                return binder;
            }
            set { binder = value; }
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder);
        }
    }

    public class MVCSContext : CrossContext
    {
        public MVCSContext(MonoBehaviour view) : base(view)
        {
        }

        /// <summary>The ICommandBinder that the injection binder holds (a context may rebind it in addCoreComponents).</summary>
        public ICommandBinder commandBinder
        {
            get { return injectionBinder.GetInstance<ICommandBinder>(); }
        }

        public IMediationBinder mediationBinder
        {
            get { return injectionBinder.GetInstance<IMediationBinder>(); }
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            injectionBinder.Bind<ICommandBinder>().To<SignalCommandBinder>().ToSingleton();
            injectionBinder.Bind<IMediationBinder>().To<MediationBinder>().ToSingleton();
        }

        protected override void postBindings()
        {
            View view = contextView as View;
            if (view != null)
            {
                view.RegisterWith(this);
            }
        }

        public override void AddView(object view)
        {
            ((MediationBinder)mediationBinder).AddView((View)view);
        }

        public override void RemoveView(object view)
        {
            ((MediationBinder)mediationBinder).RemoveView((View)view);
        }
    }

    public class ContextView : View
    {
        public IContext context { get; set; }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (context != null)
            {
                context.OnRemove();
            }
        }
    }
}
