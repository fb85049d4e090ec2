/*
 * Builds the intro scene's Strange IoC context when the object wakes. The context keeps the
 * standard MVCS bindings and pairs IntroScreenView with IntroScreenMediator.
 */
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.context.api;
using strange.extensions.mediation.impl;
using strange.extensions.command.impl;

namespace net.fendenor.ginrummy
{
    public class IntroContextView : ContextView
    {
        class IntroContext : MVCSContext
        {
            public IntroContext(MonoBehaviour context) : base(context)
            {
            }
            protected override void mapBindings()
            {
                // The base call must run first so the standard MVCS binders exist before the
                // mediation binding is added.
                base.mapBindings();
                mediationBinder.Bind<IntroScreenView>().To<IntroScreenMediator>();
            }
        }

        private void Awake()
        {
            context = new IntroContext(this);
        }

    }
}
