/*
 * StrangeIoC context view that, on Awake, creates a context pairing each InboxView with an
 * InboxMediator.
 */
using strange.extensions.context.api;
using strange.extensions.context.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class InboxContextView : ContextView {

        void Awake() {
            context = new InboxContext(this);
        }

        private class InboxContext : MVCSContext {

            public InboxContext(MonoBehaviour context) : base(context) {}

            protected override void mapBindings() {
                // Keeps MVCSContext's default bindings before adding the inbox one.
                base.mapBindings();
                
                mediationBinder.BindView<InboxView>().ToMediator<InboxMediator>();
                
            }

        }
    }
}
