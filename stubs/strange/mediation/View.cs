// Stand-in for StrangeIoC's View: a MonoBehaviour that registers with the context of the nearest
// ContextView up its hierarchy (else with the first context) in Awake, or in Start if that
// context did not exist yet; it is then injected and gets its mediators. OnDestroy removes it.
using System.Collections.Generic;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    public class View : MonoBehaviour
    {
        private IContext registeredContext;

        internal readonly List<Mediator> mediators = new List<Mediator>();

        protected virtual void Awake()
        {
            RegisterWithContext();
        }

        protected virtual void Start()
        {
            RegisterWithContext();
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            if (registeredContext != null)
            {
                IContext context = registeredContext;
                registeredContext = null;
                context.RemoveView(this);
            }
        }

        private void RegisterWithContext()
        {
            if (registeredContext != null)
            {
                return;
            }
            IContext context = null;
            for (Transform t = transform; t != null; t = t.parent)
            {
                // A blank placeholder of the engine stand-in holds no context view (asking it
                // for one would make a blank one).
                if (t.gameObject.m_IsScenePlaceholder)
                {
                    continue;
                }
                ContextView contextView = t.GetComponent<ContextView>();
                if (contextView != null)
                {
                    // Its context is not made yet: try again in Start.
                    if (contextView.context == null)
                    {
                        return;
                    }
                    context = contextView.context;
                    break;
                }
            }
            if (context == null)
            {
                context = Context.firstContext;
            }
            if (context != null)
            {
                RegisterWith(context);
            }
        }

        internal void RegisterWith(IContext context)
        {
            registeredContext = context;
            context.AddView(this);
        }
    }
}
