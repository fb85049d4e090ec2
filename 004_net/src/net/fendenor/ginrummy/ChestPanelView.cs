/*
 * A lobby side panel that slides a row of chest cells in and out, dims the screen behind it, and
 * plays claim or "missed chest" animations for unclaimed chests. Init must run first, because it
 * caches the mediator and chest model that most members read. Toggle, the back button and the
 * scene callbacks open and close the panel through ShowChests and HideChests. Those two keep
 * IsOpen, the lobby model's IsChestCanvasOpen flag and back-button registration in step.
 * ClaimChests opens the panel, locks input, animates each unclaimed chest in turn, then clears the
 * model's list and closes the panel again.
 */
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using JetBrains.Annotations;
using MovementEffects;
using net.fendenor.gaminglib.build;
using net.fendenor.ginrummy.director;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    /// <summary>
    /// Gets back-button presses through BackButtonHandler registration while open, and scene events
    /// through the registrations made in Awake.
    /// </summary>
    public class ChestPanelView : View, IBackButtonHandler, SceneListener {
        [SerializeField] private RectTransform canvas;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RectTransform container;
        [SerializeField] private CanvasGroup containerCanvasGroup;
        [SerializeField] private CanvasGroup containerHandleCanvasGroup;
        [FormerlySerializedAs("chestCells")]
        [SerializeField] private ChestPanelCell[] _chestPanelCells;
        [SerializeField] private CanvasGroup canvasBackground;
        [SerializeField] private BackButtonHandler backButtonHandler;
        [SerializeField] private GameObject newChestNotification;
        [SerializeField] private TextMeshProUGUI newChestNotificationLabel;
        [SerializeField] private RectTransform safeAreaCover;
        [SerializeField] private CanvasGroup safeAreaCoverCanvasGroup;
        
        /// <summary>
        /// Set only by ShowChests and HideChests; HideChests clears it when the slide-out starts,
        /// not when it finishes.
        /// </summary>
        public bool IsOpen { get; private set; }
        
        [Header("Missing Chest")] 
        [SerializeField] private RectTransform chestContainer;
        [SerializeField] private CanvasGroup chestCanvasGroup;
        [SerializeField] private ParticleSystem chestDissappearParticleSystem;
        [SerializeField] private Image chestBody;
        [SerializeField] private Image chestCover;
        [SerializeField] private Button skipButton;

        [Header("Chest Sprites")] [SerializeField]
        private SpriteDatabase chestSprites;

        [Header("Tutorial related stuff")]
        [SerializeField] private ChestTutorial tutorialController;

        private CoroutineHandle chestWinCoroutineHandle;
        private ChestPanelMediator _panelMediator;
        private ChestModel chestModel;
        /// <summary>
        /// While true, ShowChests and HideChests return at once; ClaimChestsCoroutine sets it and
        /// clears it just before its own closing HideChests call.
        /// </summary>
        private bool claimInProgress;
        public const float ToggleAnimationSpeed = 0.32f;
        private CoroutineHandle claimChestsHandle;
        private CoroutineHandle claimChestCellHandle;
        private CoroutineHandle chestLostCoroutine;
        /// <summary>
        /// Closed x position of the container, computed once by CalculateSafeArea; it stays 0 until
        /// Init has run.
        /// </summary>
        private float initialHandlePosition;
        private bool fixedForSafeArea;

        protected override void Awake()
        {
            base.Awake();
            // Subscribes to lobby, chest, game and meld scene events; OnDestroy removes the same
            // four before the base teardown.
            this.Register(SceneMeta.Type.LOBBY);
            this.Register(SceneMeta.Type.CHEST);
            this.GameSceneRegister();
            this.MeldSceneRegister();

            safeAreaCoverCanvasGroup.blocksRaycasts = true;
            containerHandleCanvasGroup.blocksRaycasts = true;
        }

        protected override void OnDestroy()
        {
            this.Unregister(SceneMeta.Type.LOBBY);
            this.Unregister(SceneMeta.Type.CHEST);
            this.GameSceneUnregister();
            this.MeldSceneUnregister();
            
            base.OnDestroy();
        }

        public void Enable() {
            // The container is shown only when the user can see chests, no tutorial is pending and
            // the chest list has loaded.
            var isEnabled = _panelMediator.UserModel.CanSeeChests &&
                            !chestModel.ShouldShowTutorial && chestModel.UserChests != null;
            container.gameObject.SetActive(isEnabled);
        }

        public void Disable() {
            container.gameObject.SetActive(false);
        }

        public void Init(ChestPanelMediator chestPanelMediator) {
            _panelMediator = chestPanelMediator;
            chestModel = chestPanelMediator.ChestModel;
            // Cells are filled before Enable, which reads chestModel.UserChests.
            SetChestCells();
            Enable();
            CalculateSafeArea();
        }

        /// <summary>
        /// Runs its body only once and shifts container.localPosition, so a second run would move
        /// the panel twice. Example: canvas width 2000 and LeftSpacePortion 0.05 give 100, minus 50
        /// gives 50, so the container moves 50 right and the closed position becomes -533.
        /// </summary>
        private void CalculateSafeArea()
        {
            if (fixedForSafeArea)
            {
                return;
            }
            
            var safeAreaInformation = BuildInfo.SafeAreaInformation;
            if (safeAreaInformation.HasSafeArea)
            {
                var canvasWidth = canvas.rect.width;
                var spaceToShrink = safeAreaInformation.LeftSpacePortion * canvasWidth;

                // If the inset is under 50 units, the shift comes out negative and moves the panel
                // left.
                spaceToShrink -= 50;
                container.localPosition = container.localPosition + new Vector3(spaceToShrink, 0, 0);
                safeAreaCover.gameObject.SetActive(true);
                initialHandlePosition = -583 + spaceToShrink;
            }
            else
            {
                safeAreaCover.gameObject.SetActive(false);
                initialHandlePosition = -583;
            }

            fixedForSafeArea = true;
        }

        public void UpdateChests() {
            SetChestCells();
        }

        public void OnPanelHandlePressed() {
            // The handle is ignored while the tutorial drives the panel.
            if (_panelMediator.LobbyModel.IsChestTutorialActive) {
                return;
            }
            Toggle();
        }

        public void OnInfoPressed() {
            _panelMediator.SendChestInfoRequest();
        }

        public void OnInfoReceived() {
            Dictionary<string, object> extraParams = new Dictionary<string, object>
            {
                { "ShowTutorial", _panelMediator.LobbyModel.IsChestTutorialActive }
            };
            GinCamera.AddScene(SceneMeta.Type.CHEST_INFO, extraParams);
        }

        public void Toggle() {
            if (IsOpen) {
                HideChests();
            } else {
                ShowChests();
            }
        }

        /// <summary>
        /// Returns early during a claim or when already open; with animate false it snaps to -83
        /// and leaves the safe-area cover image on.
        /// </summary>
        private void ShowChests(bool animate = true) {
            if (claimInProgress) {
                return;
            }
            if (IsOpen) {
                return;
            }
            _panelMediator.LobbyModel.IsChestCanvasOpen = true;
            backButtonHandler.Register(this);
            IsOpen = true;
            containerCanvasGroup.alpha = 1f;
            containerCanvasGroup.interactable = true;
            ShowBackground();
            if (animate) {
                // Killing the tween stops a pending close, so its OnComplete cleanup (background
                // fade, alpha 0) cannot run after the panel has reopened.
                container.DOKill();
                container.DOAnchorPosX(-83f, ToggleAnimationSpeed).SetEase(Ease.OutCubic);
                safeAreaCover.GetComponent<Image>().enabled = false;
            } else {
                container.anchoredPosition = new Vector2(-83f, container.anchoredPosition.y);
            }


            _panelMediator.SignalChestToggled(true);
        }

        private void ShowNewChestsCount()
        {
            // Counts chests ready to start, plus one if the first promotion chest is unopened; the
            // badge hides at 0, but its label is still written.
            var chestCount = chestModel.ChestCountReadyToStart();
            chestCount += chestModel.DidNotOpenFirstPromotionChest() ? 1 : 0;
            newChestNotification.SetActive(chestCount > 0);
            newChestNotificationLabel.text = chestCount.ToString();
        }

        /// <summary>
        /// Also blocked while the tutorial is active. With animate false it runs a zero-length
        /// tween, so the cleanup still happens in OnComplete and not inline.
        /// </summary>
        private void HideChests(bool animate = true) {
            if (claimInProgress || _panelMediator.LobbyModel.IsChestTutorialActive) {
                return;
            }
            if (!IsOpen) {
                return;
            }

            _panelMediator.LobbyModel.IsChestCanvasOpen = false;
            
            backButtonHandler.Unregister(this);
            // Cleared before the slide ends, so a Toggle during the slide-out calls ShowChests,
            // whose DOKill cancels this cleanup.
            IsOpen = false;
            
            container.DOKill();
            container
                .DOAnchorPosX(initialHandlePosition, animate ? ToggleAnimationSpeed : 0f)
                .OnComplete(() => {
                    safeAreaCover.GetComponent<Image>().enabled = true;
                    HideBackground(animate ? 0.4f : 0f);
                    containerCanvasGroup.alpha = 0f;
                    containerCanvasGroup.interactable = false;
                    _panelMediator.SignalChestToggled(false);
                })
                .SetEase(Ease.InBack);
        }

        private void SetChestCells() {
            // Cell i shows the chest at order i; the inspector array length sets how many orders
            // are read.
            for (int i = 0; i < _chestPanelCells.Length; i++) {
                var userChest = chestModel.GetChestByOrder(i);
                _chestPanelCells[i].SetData(userChest, _panelMediator);
            }

            ShowNewChestsCount();
        }

        public void ClaimChests(bool tournamentChestsOnly = false) {
            claimChestsHandle = Timing.RunCoroutine(ClaimChestsCoroutine(tournamentChestsOnly));
        }

        public void ShowBackground() {
            if (_panelMediator.LobbyModel.IsChestTutorialActive) {
                return;
            }
            // Raycasts are blocked before the fade-in, so taps behind the panel stop at once;
            // HideBackground frees them at the start of the fade-out.
            canvasBackground.blocksRaycasts = true;
            canvasBackground.DOFade(1f, 0.35f);
        }

        private void HideBackground(float duration = 0.4f) {
            canvasBackground.DOFade(0f, duration);
            canvasBackground.blocksRaycasts = false;
        }

        private IEnumerator<float> ClaimChestsCoroutine(bool tournamentChestsOnly) {
            // Cells are refreshed first, so the claim animations act on current chest data.
            SetChestCells();
            List<UnclaimedChest> unclaimedChests = chestModel.GetUnclaimedChestsSorted();
            // With nothing to claim, the coroutine ends without opening the panel or locking
            // input.
            if (unclaimedChests == null || unclaimedChests.Count == 0) {
                yield break;
            }

            yield return Timing.WaitForSeconds(.35f);
            if (!IsOpen) {
                ShowChests();
            }

            // Both the cells and the handle stop taking input, which also makes HandleBackButton
            // ignore presses until the claim ends.
            containerCanvasGroup.interactable = false;
            containerHandleCanvasGroup.interactable = false;
            claimInProgress = true;
            _panelMediator.LobbyModel.IsChestClaimInProgress = true;
            // Walks the sorted list from last to first; with 3 entries the order is indices 2, 1,
            // 0.
            for (int i = unclaimedChests.Count - 1; i >= 0; i--) {
                if (unclaimedChests.Count == 0) {
                    break;
                }
                UnclaimedChest chest = unclaimedChests[i];
                // chestOrder indexes _chestPanelCells directly, so it must be below the array
                // length.
                int chestOrder = chest.chest.chestOrder;
                // Skipped entries are still removed by ClearUnclaimedChests after the loop.
                if (tournamentChestsOnly && !chest.chest.isTournament) {
                    continue;
                }
                // Each animation is awaited before the next chest, so claim and lost animations
                // play one at a time.
                if (chest.canBeClaimed) {
                    claimChestCellHandle =
                        Timing.RunCoroutine(_chestPanelCells[chestOrder].ClaimAnimation());
                    yield return Timing.WaitUntilDone(claimChestCellHandle);
                } else {
                    chestLostCoroutine = Timing.RunCoroutine(ChestLostAnimation(chest));
                    yield return Timing.WaitUntilDone(chestLostCoroutine);
                }
            }

            chestModel.ClearUnclaimedChests();
            yield return Timing.WaitForSeconds(.35f);
            claimInProgress = false;
            _panelMediator.LobbyModel.IsChestClaimInProgress = false;
            // claimInProgress is cleared just before this call, because HideChests returns early
            // while it is set.
            HideChests();
            containerHandleCanvasGroup.interactable = true;
            containerCanvasGroup.interactable = true;
            claimChestsHandle = new CoroutineHandle();
        }

        /// <summary>
        /// Timeline: the chest drops from (250, 800) to y 0 with a 1-second bounce. Sounds play at
        /// 0, 0.25 and 1.75 seconds, and the particles and notice also appear at 1.75. The fade
        /// starts at 2.35, and the skip button hides at 4.35.
        /// </summary>
        private IEnumerator<float> ChestLostAnimation(UnclaimedChest chest)
        {
            skipButton.gameObject.SetActive(true);
            _panelMediator.AudioManager.PlaySfx("Chest Missed Fanfare", true);
            chestContainer.anchoredPosition = new Vector2(250f,800f);
            SetChestImages(chest.chest.chestType);
            chestContainer.gameObject.SetActive(true);
            chestCanvasGroup.blocksRaycasts = true;
            chestCanvasGroup.alpha = 1f;
            chestContainer.DOAnchorPosY(0f, 1f).SetEase(Ease.OutBounce);
            yield return Timing.WaitForSeconds(0.25f);
            _panelMediator.AudioManager.PlaySfx("Chest Missed Drop", true);
            yield return Timing.WaitForSeconds(1.5f);
            _panelMediator.AudioManager.PlaySfx("Chest Missed Melt Away", true);
            _panelMediator.NotificationManager.ShowNotification("Sorry, you don't have enough space for this safe.\nOPEN SAFES & DON'T LET YOUR WINNING STREAK BONUS BE WASTED!", Notification.defaultTimeout, Notification.NotificationId.Default);
            chestDissappearParticleSystem.gameObject.SetActive(true);
            chestDissappearParticleSystem.Play();
            yield return Timing.WaitForSeconds(0.6f);
            chestCanvasGroup.DOFade(0f, 0.35f);
            chestCanvasGroup.blocksRaycasts = false;
            yield return Timing.WaitForSeconds(2f);
            skipButton.gameObject.SetActive(false);
        }

        public void OnSkipButtonPressed()
        {
            // The handle is default only until the first lost animation starts. From then on, a
            // press stops the three sounds, the coroutine, the particles and both tweens, and
            // hides the chest at once.
            if (chestLostCoroutine != default(CoroutineHandle))
            {
                _panelMediator.AudioManager.StopSfx("Chest Missed Fanfare");
                _panelMediator.AudioManager.StopSfx("Chest Missed Drop");
                _panelMediator.AudioManager.StopSfx("Chest Missed Melt Away");
                Timing.KillCoroutines(chestLostCoroutine);
                chestDissappearParticleSystem.Stop(true);
                chestDissappearParticleSystem.gameObject.SetActive(false);
                chestContainer.DOKill();
                chestCanvasGroup.DOKill();
                chestCanvasGroup.alpha = 0f;
                chestCanvasGroup.blocksRaycasts = false;
            }
            skipButton.gameObject.SetActive(false);
        }

        public void HandleBackButton() {
            // Closing is allowed only while the handle group is interactable, which excludes a
            // running claim.
            if (containerHandleCanvasGroup.interactable) {
                HideChests();
            }
        }

        public void SetChestImages(string chestType)
        {
            // The type must match one of four exact strings; any other value keeps the sprites
            // shown before, and a null type throws on Equals.
            if (chestType.Equals("FREE"))
            {
                chestBody.sprite = chestSprites.GetSprite("freeChestBody");
                chestCover.sprite = chestSprites.GetSprite("freeChestCoverClose");
            }else if (chestType.Equals("BRONZE"))
            {
                chestBody.sprite = chestSprites.GetSprite("bronzeChestBody");
                chestCover.sprite = chestSprites.GetSprite("bronzeChestCoverClose");
            }else if (chestType.Equals("SILVER"))
            {
                chestBody.sprite = chestSprites.GetSprite("silverChestBody");
                chestCover.sprite = chestSprites.GetSprite("silverChestCoverClose");
            }else if (chestType.Equals("GOLD"))
            {
                chestBody.sprite = chestSprites.GetSprite("goldenChestBody");
                chestCover.sprite = chestSprites.GetSprite("goldenChestCoverClose");
            }
        }

        /// <summary>
        /// Runs only if no tutorial is active. HideChests is called before the flag is set, because
        /// HideChests returns early once it is set.
        /// </summary>
        public void ShowTutorial()
        {
            if (_panelMediator.LobbyModel.IsChestTutorialActive)
            {
                return;
            }
            
            // The container is forced active even when Enable would hide it because a tutorial is
            // pending.
            container.gameObject.SetActive(true);
            HideChests(true);
            _panelMediator.LobbyModel.IsChestTutorialActive = true;
            tutorialController.Play();
            chestModel.SetTutorialAsPlayed();
        }
        
        public void SceneLoading(SceneMeta.Type type) {
            // The panel is visible and blocks input for the lobby, or for a game scene outside the
            // game tutorial; any other scene hides it.
            if ((type.IsGame() && !_panelMediator.GameModel.isTutorialActive) || (type.IsLobby())) {
                canvasGroup.alpha = 1f;
                canvasGroup.blocksRaycasts = true;
            } else {
                canvasGroup.alpha = 0f;
                canvasGroup.blocksRaycasts = false;
            }
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration) {
        }

        /// <summary>
        /// On return to the lobby from the chest scene, the panel closes instantly if no chest is
        /// ready to open or to start.
        /// </summary>
        public void SceneShown(SceneMeta.Type type) {
            if (!type.IsLobby()) {
                    return;
            }

            if (!GinCamera.GetPreviousScene().IsChest()) {
                return;
            }
            
            if (!chestModel.IsAnyChestReadyToOpen() && !chestModel.IsAnyChestReadyToStart()) {
                HideChests(false);
            }
        }

        public void SceneUnloading(SceneMeta.Type type) {
            // Leaving a chest scene that was entered from a game closes the panel without
            // animation.
            if (type.IsChest() && GinCamera.GetPreviousScene().IsGame()) {
                HideChests(false);
            }

            if (type.IsChest() || type.IsMeld()) {
                canvasGroup.alpha = 1f;
                canvasGroup.blocksRaycasts = true;
            }

            // After a meld scene, visibility is worked out again through Enable, and the panel is
            // closed without animation.
            if (type.IsMeld()) {
                Enable();
                HideChests(false);
            }
        }

        public void SceneUnloaded(SceneMeta.Type type) {
        }
    }
}
