/*
 * Creates the settings screen's StrangeIoC context: Awake builds a nested MVCS context rooted on
 * this view, whose bindings add only the SettingsView-to-SettingsMediator mapping to the base
 * ones.
 */
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.command.api;
using strange.extensions.context.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
namespace net.fendenor.ginrummy
{
    public class SettingsContextView : ContextView
    {
        void Awake() { context = new SettingsContext(this); }

        private class SettingsContext : strange.extensions.context.impl.MVCSContext 
        {
            public SettingsContext(MonoBehaviour context) : base(context)
            {
            }

            override protected void mapBindings()
            {
                base.mapBindings();
                // Each SettingsView in this context gets a SettingsMediator, which links itself to
                // the view in OnRegister.
                mediationBinder.BindView<SettingsView>().ToMediator<SettingsMediator>();
            }
        }
    }
}
