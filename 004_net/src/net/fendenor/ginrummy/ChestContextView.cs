/*
 * Creates a StrangeIoC MVCS context when the object wakes and maps ChestSceneView to
 * ChestSceneMediator, so each such view gets that mediator.
 */
using strange.extensions.context.api;
using strange.extensions.context.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class ChestContextView : ContextView
    {
        private class ChestContext : MVCSContext
        {
            public ChestContext(MonoBehaviour context) : base(context) {
            }

            protected override void mapBindings()
            {
                base.mediationBinder.BindView<ChestSceneView>().ToMediator<ChestSceneMediator>();
            }
        }

        /// <summary>
        /// Unity runs Awake before Start, so the bindings exist before the other start-up
        /// callbacks.
        /// </summary>
        void Awake()
        {
            context = new ChestContext(this);
        }
    }
}
