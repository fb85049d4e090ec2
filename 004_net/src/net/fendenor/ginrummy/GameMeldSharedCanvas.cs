/*
 * Turns player and opponent emoticon and chat signals into display requests, and spawns animated
 * emoticons directly on this overlay. Awake subscribes to those signals and to scene callbacks for
 * the game, meld, lobby, buy-coins and inbox scenes, and OnDestroy removes exactly the same set.
 * The scene callbacks decide visibility and clear leftover chat state when the lobby loads or a
 * game unloads. The game-start popup raises the canvas sorting order, and the chest panel hides
 * the overlay, but only in the game scene.
 */
using System;
using DG.Tweening;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using Wellezo.GinRummyPlus.Signals;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// Overlay that shows emoticons and chat in the game and meld scenes and hides itself in the
    /// lobby, buy-coins and inbox scenes.
    /// </summary>
    public class GameMeldSharedCanvas : strange.extensions.mediation.impl.View, SceneListener
    {
        [SerializeField]
        private Canvas canvas;

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private ChatPanelView chatPanelView;

        [Inject]
        public AnimatedEmoticonSignal AnimatedEmoticonSignal { get; set; }

        [Inject]
        public PlayerEmoticonSignal PlayerEmoticonSignal { get; set; }

        [Inject]
        public OpponentEmoticonSignal OpponentEmoticonSignal { get; set; }

        [Inject]
        public DisplayEmoticonChatSignal DisplayEmoticonChatSignal { get; set; }

        [Inject]
        public PlayerChatSignal PlayerChatSignal { get; set; }

        [Inject]
        public OpponentChatSignal OpponentChatSignal { get; set; }

        [Inject]
        public DisplayTextChatSignal DisplayTextChatSignal { get; set; }

        [Inject]
        public GameModel GameModel { get; set; }

        [Inject]
        public GameStartPopupToggledSignal GameStartPopupToggledSignal { get; set; }

        [Inject]
        public ChestPanelToggledSignal ChestPanelToggledSignal { get; set; }

        public void Show()
        {
            // DOComplete first jumps any running fade to its end, so an unfinished hide cannot
            // undo this fade-in. Raycasts are enabled at once, so the overlay accepts input during
            // the 0.5 second fade.
            canvasGroup.blocksRaycasts = true;
            canvasGroup.DOComplete();
            canvasGroup.DOFade(1.0f, 0.5f);
        }

        public void Hide()
        {
            canvasGroup.DOComplete();
            // A zero-duration fade makes the overlay transparent immediately, and input is blocked
            // right after.
            canvasGroup.DOFade(0.0f, 0);
            canvasGroup.blocksRaycasts = false;
        }

        void OnAnimatedEmoticonSignal(int id)
        {
            // Only one animated emoticon is kept, since any existing one is removed before the
            // prefab for this id is cloned. Parenting with worldPositionStays false keeps the
            // prefab's local layout under this canvas, and the zero local position puts it at this
            // transform's origin.
            ChatBubble.DestroyExistingAnimatedEmoticon();
            GameObject prefab = chatPanelView.GetAnimatedPrefab(id);
            GameObject animatedEmoticon = Instantiate(prefab);
            animatedEmoticon.transform.SetParent(transform, false);
            animatedEmoticon.transform.localPosition = Vector3.zero;
            animatedEmoticon.tag = "AnimatedEmoticon";
            animatedEmoticon.GetComponentInChildren<AnimatedEmoticonScript>().InitForOverlay();
        }

        protected override void Awake()
        {
            base.Awake();
            
            // Registers for both game and meld scenes plus the three scenes in which the overlay
            // hides. OnDestroy unregisters the same set, so any new registration here needs a
            // matching removal there.
            PeakDirectorExtension.GameSceneRegister(this);
            PeakDirectorExtension.MeldSceneRegister(this);
            
            PeakDirectorExtension.Register(this, SceneMeta.Type.LOBBY);
            PeakDirectorExtension.Register(this, SceneMeta.Type.BUY_COINS);
            PeakDirectorExtension.Register(this, SceneMeta.Type.INBOX);
            
            AnimatedEmoticonSignal.AddListener(OnAnimatedEmoticonSignal);
            PlayerEmoticonSignal.AddListener(OnPlayerEmoticonSignal);
            OpponentEmoticonSignal.AddListener(OnOpponentEmoticonSignal);
            PlayerChatSignal.AddListener(OnPlayerChatSignal);
            OpponentChatSignal.AddListener(OnOpponentChatSignal);
            GameStartPopupToggledSignal.AddListener(OnGameStartPopupToggled);
            ChestPanelToggledSignal.AddListener(OnChestPanelToggled);
        }

        private void OnGameStartPopupToggled(bool opened)
        {
            if (opened)
            {
                ChatBubble.ResetChatQueues();
                // The canvas uses sorting order 3 while the game-start popup is open and returns
                // to 1 when it closes; pending chat bubbles are cleared on opening.
                canvas.sortingOrder = 3;
            }
            else
            {
                canvas.sortingOrder = 1;
            }
        }

        private void OnPlayerEmoticonSignal(int id)
        {
            Sprite normalSprite = chatPanelView.GetNormalSprite(id);
            // The first argument is false for the player side; the opponent handlers send the same
            // display signals with true.
            DisplayEmoticonChatSignal.Dispatch(false, normalSprite);
        }

        private void OnOpponentEmoticonSignal(int id)
        {
            Sprite normalSprite = chatPanelView.GetNormalSprite(id);
            DisplayEmoticonChatSignal.Dispatch(true, normalSprite);
        }

        private void OnPlayerChatSignal(string message)
        {
            DisplayTextChatSignal.Dispatch(false, message);
        }

        private void OnOpponentChatSignal(string message)
        {
            DisplayTextChatSignal.Dispatch(true, message);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            PeakDirectorExtension.GameSceneUnregister(this);
            PeakDirectorExtension.MeldSceneUnregister(this);
            
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.LOBBY);
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.BUY_COINS);
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.INBOX);
            
            AnimatedEmoticonSignal.RemoveListener(OnAnimatedEmoticonSignal);
            PlayerEmoticonSignal.RemoveListener(OnPlayerEmoticonSignal);
            OpponentEmoticonSignal.RemoveListener(OnOpponentEmoticonSignal);
            PlayerChatSignal.RemoveListener(OnPlayerChatSignal);
            OpponentChatSignal.RemoveListener(OnOpponentChatSignal);
            GameStartPopupToggledSignal.RemoveListener(OnGameStartPopupToggled);
            ChestPanelToggledSignal.RemoveListener(OnChestPanelToggled);
        }

        private void OnChestPanelToggled(ChestPanelState state)
        {
            // Chest panel toggles are ignored unless the top scene is a game, so meld and other
            // scenes keep their visibility.
            var isGameScene = GinCamera.GetTopScene().IsGame();
            if (!isGameScene)
            {
                return;
            }

            if (state.opened)
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void SceneShown(SceneMeta.Type type)
        {
            // Game and meld scenes show the overlay unless a tutorial is active; every other
            // registered scene, and any active tutorial, hides it.
            if ((type.IsGame() || type.IsMeld()) && !GameModel.isTutorialActive)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        public void SceneLoading(SceneMeta.Type type)
        {
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
            if (type.IsLobby())
            {
                // Entering the lobby removes any leftover emoticon and queued chat and hides the
                // overlay. Unloading a game does the same cleanup but leaves visibility to
                // SceneShown.
                ChatBubble.DestroyExistingAnimatedEmoticon();
                ChatBubble.ResetChatQueues();
                Hide();
            }
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
            if (type.IsGame())
            {
                ChatBubble.DestroyExistingAnimatedEmoticon();
                ChatBubble.ResetChatQueues();
            }
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }
    }
}
