/*
 * Creates the tournament scene's StrangeIoC context when the view wakes. The context's bindings
 * pair the tournament scene view and the chest panel view with their mediators.
 */
using net.fendenor.ginrummy.commands;
using strange.extensions.context.impl;
using UnityEngine;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentContextView : ContextView
    {
        private void Awake()
        {
            context = new TournamentContext(this);
        }

        private class TournamentContext : MVCSContext
        {
            public TournamentContext(MonoBehaviour context) : base(context)
            {
            }

            protected override void mapBindings()
            {
                mediationBinder.BindView<TournamentSceneView>().ToMediator<TournamentSceneMediator>();
                mediationBinder.BindView<ChestPanelView>().ToMediator<ChestPanelMediator>();
            }
        }
    }
}
