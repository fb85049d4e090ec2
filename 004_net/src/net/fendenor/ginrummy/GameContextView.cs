/*
 * Creates the StrangeIoC context for the game scene when Unity wakes this view, and maps each game
 * screen view type to its mediator so that the framework attaches that mediator to those views.
 */
using net.fendenor.ginrummy.director;
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using net.fendenor.ginrummy.game;

namespace net.fendenor.ginrummy
{
    public class GameContextView : ContextView
    {
        void Awake()
        {
            context = new GameContext(this);
        }

        private class GameContext : MVCSContext
        {
            public GameContext(MonoBehaviour context) : base(context)
            {
            }

            /// <summary>
            /// Only mediation is bound here; each view listed needs this mapping for its mediator
            /// to be created.
            /// </summary>
            protected override void mapBindings()
            {
                mediationBinder.BindView<GameScreenView>().ToMediator<GameScreenMediator>();
                mediationBinder.BindView<LobbyScreenView>().ToMediator<LobbyScreenMediator>();
                mediationBinder.BindView<MeldScreenView>().ToMediator<MeldScreenMediator>();
                mediationBinder.BindView<TutorialView>().ToMediator<TutorialMediator>();
                mediationBinder.BindView<PushNotificationListView>().ToMediator<PushNotificationListMediator>();
                mediationBinder.BindView<ChestPanelView>().ToMediator<ChestPanelMediator>();
            }
        }
    }
}
