/*
 * Receives scene lifecycle events from the director and forwards them to the game, lobby and meld
 * screen views. Each view has a list of scene types it handles, and every event goes to each view
 * whose list contains the type, so one event can reach several views; LOBBY, for instance, reaches
 * all three, BUY_COINS only game and lobby. SceneLoaded also switches which view is active before
 * forwarding. Awake registers for the scene types and OnDestroy removes the same registrations.
 */
using net.fendenor.ginrummy.director;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class GameSceneManager : MonoBehaviour, SceneListener
    {
        /// <summary>
        /// Set in the Unity inspector; all three must be assigned, as every handler calls them
        /// without null checks.
        /// </summary>
        [SerializeField] private GameScreenView gameScreenView;
        [SerializeField] private LobbyScreenView lobbyScreenView;
        [SerializeField] private MeldScreenView meldScreenView;

        private List<SceneMeta.Type> gameListensTo = new List<SceneMeta.Type>
        {
            SceneMeta.Type.PUBLIC_GAME,
            SceneMeta.Type.PRIVATE_GAME,
            SceneMeta.Type.PUBLIC_MELD,
            SceneMeta.Type.PRIVATE_MELD,
            SceneMeta.Type.BUY_COINS,
            SceneMeta.Type.LOBBY
        };

        private List<SceneMeta.Type> lobbyListensTo = new List<SceneMeta.Type>
        {
            SceneMeta.Type.PUBLIC_GAME,
            SceneMeta.Type.PRIVATE_GAME,
            SceneMeta.Type.LOBBY,
            SceneMeta.Type.INBOX,
            SceneMeta.Type.BUY_COINS,
            SceneMeta.Type.SETTINGS,
            SceneMeta.Type.CHEST_INFO,
            SceneMeta.Type.CHEST
        };

        /// <summary>
        /// The meld view hears neither BUY_COINS nor the lobby panels INBOX, SETTINGS, CHEST_INFO
        /// and CHEST.
        /// </summary>
        private List<SceneMeta.Type> meldListensTo = new List<SceneMeta.Type>
        {
            SceneMeta.Type.PUBLIC_GAME,
            SceneMeta.Type.PRIVATE_GAME,
            SceneMeta.Type.PUBLIC_MELD,
            SceneMeta.Type.PRIVATE_MELD,
            SceneMeta.Type.LOBBY
        };

        /// <summary>
        /// Lobby and the lobby panels register through Register on this listener, while game and
        /// meld types go through the PeakDirectorExtension helpers; OnDestroy must undo each of
        /// these calls.
        /// </summary>
        void Awake()
        {
            this.Register(SceneMeta.Type.LOBBY);
            PeakDirectorExtension.GameSceneRegister(this);
            PeakDirectorExtension.MeldSceneRegister(this);

            this.Register(SceneMeta.Type.BUY_COINS);
            this.Register(SceneMeta.Type.INBOX);
            this.Register(SceneMeta.Type.SETTINGS);
            this.Register(SceneMeta.Type.CHEST_INFO);
            this.Register(SceneMeta.Type.CHEST);
        }

        /// <summary>
        /// Mirrors Awake call for call so that no registration made there outlives this component.
        /// </summary>
        void OnDestroy()
        {
            this.Unregister(SceneMeta.Type.LOBBY);
            PeakDirectorExtension.GameSceneUnregister(this);
            PeakDirectorExtension.MeldSceneUnregister(this);

            this.Unregister(SceneMeta.Type.BUY_COINS);
            this.Unregister(SceneMeta.Type.INBOX);
            this.Unregister(SceneMeta.Type.SETTINGS);
            this.Unregister(SceneMeta.Type.CHEST_INFO);
            this.Unregister(SceneMeta.Type.CHEST);
        }

        public void SceneLoading(SceneMeta.Type type)
        {
            if (gameListensTo.Contains(type))
            {
                gameScreenView.SceneLoading(type);
            }

            if (lobbyListensTo.Contains(type))
            {
                lobbyScreenView.SceneLoading(type);
            }

            if (meldListensTo.Contains(type))
            {
                meldScreenView.SceneLoading(type);
            }
        }

        /// <summary>
        /// Activation comes first, so views are already shown or hidden when they receive
        /// SceneLoaded. Lobby shows only the lobby view and game only the game view; meld shows the
        /// meld view and hides the lobby but leaves the game view as it was. A type matching none
        /// of the three checks changes no activation.
        /// </summary>
        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
            if (type.IsLobby())
            {
                lobbyScreenView.Activate();
                gameScreenView.Deactivate();
                meldScreenView.Deactivate();
            }
            else if (type.IsGame())
            {
                lobbyScreenView.Deactivate();
                gameScreenView.Activate();
                meldScreenView.Deactivate();
            }
            else if (type.IsMeld())
            {
                lobbyScreenView.Deactivate();
                meldScreenView.Activate();
            }

            // Forwarded even to views just deactivated, e.g. a game load still reaches
            // lobbyScreenView because the game types are in its list.
            if (gameListensTo.Contains(type))
            {
                gameScreenView.SceneLoaded(type, sceneLoadDuration);
            }

            if (lobbyListensTo.Contains(type))
            {
                lobbyScreenView.SceneLoaded(type, sceneLoadDuration);
            }

            if (meldListensTo.Contains(type))
            {
                meldScreenView.SceneLoaded(type, sceneLoadDuration);
            }
        }

        /// <summary>
        /// This and the two handlers after it only forward, with the same list checks as
        /// SceneLoading.
        /// </summary>
        public void SceneShown(SceneMeta.Type type)
        {
            if (gameListensTo.Contains(type))
            {
                gameScreenView.SceneShown(type);
            }

            if (lobbyListensTo.Contains(type))
            {
                lobbyScreenView.SceneShown(type);
            }

            if (meldListensTo.Contains(type))
            {
                meldScreenView.SceneShown(type);
            }
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
            if (gameListensTo.Contains(type))
            {
                gameScreenView.SceneUnloading(type);
            }

            if (lobbyListensTo.Contains(type))
            {
                lobbyScreenView.SceneUnloading(type);
            }

            if (meldListensTo.Contains(type))
            {
                meldScreenView.SceneUnloading(type);
            }
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
            if (gameListensTo.Contains(type))
            {
                gameScreenView.SceneUnloaded(type);
            }

            if (lobbyListensTo.Contains(type))
            {
                lobbyScreenView.SceneUnloaded(type);
            }

            if (meldListensTo.Contains(type))
            {
                meldScreenView.SceneUnloaded(type);
            }
        }
    }
}
