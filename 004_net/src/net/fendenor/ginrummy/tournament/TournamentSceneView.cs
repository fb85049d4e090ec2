/*
 * Runs the tournament screen. It reacts to scene-director events and mediator callbacks, reads the
 * shared TournamentModel, and plays timed MEC coroutines for the start, win, loss, gift and final
 * victory sequences. Init supplies the mediator and model that nearly every method reads, so it
 * has to run before scene events arrive. SceneShown resets the view, then UpdateView picks one
 * sequence from the last game result stored on GameModel and clears that result so the sequence
 * plays once. The play button's current state decides what a press does, and the coroutine handles
 * are kept so that unloading the tournament scene can stop every running sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy.director;
using System;
using System.Collections.Generic;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.commands;
using MovementEffects;
using net.fendenor.ginrummy.popup;

namespace net.fendenor.ginrummy.tournament
{
    public class TournamentSceneView : View, SceneListener, IBackButtonHandler
    {
        [SerializeField]
        TournamentPlayButton playButton;
        [SerializeField]
        TournamentRulesView rulesView;
        [SerializeField]
        TournamentWaypointManager waypointManager;
        [SerializeField]
        TournamentProfile profile;
        [SerializeField]
        TournamentMatchmaker matchmaker;
        [SerializeField]
        CanvasGroup staticCanvasGroup;
        [SerializeField]
        CanvasGroup dynamicCanvasGroup;
        [SerializeField]
        TournamentHeader tournamentHeader;
        [SerializeField]
        Canvas staticCanvas;
        [SerializeField]
        Canvas dynamicCanvas;
        [SerializeField]
        TournamentChest chest;
        [SerializeField]
        Image canvasBackgroundMask;
        [SerializeField]
        TournamentGiftAnimator giftAnimator;
        [SerializeField]
        ParticleSystem[] fireworksParticles;
        [SerializeField]
        TournamentPrizeImage prizeImage;
        [SerializeField]
        TournamentRewardView rewardView;
        [SerializeField]
        CanvasGroup tooltip;
        [SerializeField]
        TournamentFriendScroller friendScroller;
        [SerializeField]
        Badge friendsButtonBadge;
        [SerializeField]
        ChestPanelView chestPanelView;
        /// <summary>
        /// Set by Init; also gives access to the models, logger, audio and loading widget.
        /// </summary>
        TournamentSceneMediator mediator;
        TournamentModel tournament;
        /// <summary>
        /// Set when the buy-coins screen is opened from the NotEnoughChips state, and consumed by
        /// HandleIfNotEnoughChipsPurchase on the next user info change.
        /// </summary>
        bool notEnoughChipsPressed;
        /// <summary>
        /// Static, so all instances share these IDs, and the last Awake to run sets them.
        /// </summary>
        public static int defaultLayerId;
        public static int foregroundLayerId;
        public static int overlayLayerId;
        /// <summary>
        /// Stored so KillAllHandles can stop each sequence when the tournament scene unloads.
        /// </summary>
        private CoroutineHandle tournamentStartHandle;
        private CoroutineHandle tournamentVictoryHandle;
        private CoroutineHandle gameWonHandle;
        private CoroutineHandle gameLostHandle;
        private CoroutineHandle animateGiftHandle;
        private CoroutineHandle collectHandle;
        private CoroutineHandle tournamentVictorySoundLoopHandle;

        /// <summary>
        /// Real time at which Play was pressed; the CancelSearch branch subtracts it to report how
        /// long the search lasted.
        /// </summary>
        public float playNowPressedTime { get; protected set; }

        public TournamentProfile Profile
        {
            get { return profile; }
        }

        /// <summary>
        /// Called for every scene type registered in Awake, but acts only when the tournament scene
        /// is shown.
        /// </summary>
        public void SceneShown(SceneMeta.Type type)
        {
            if (!type.IsTournament())
            {
                return;
            }

            // when pop-up is opened canvases are disabled
            // so when tournament is reshown again they need to be enabled
            if (GinCamera.GetPreviousScene().IsChest() || GinCamera.GetPreviousScene().IsChestInfo())
            {
                ShowUI();
            }

            // ResetView runs before UpdateView because HideMatchmaker inside it restores the
            // canvas and button; a sequence started by UpdateView can then dim them again.
            EnableChestPanel();
            UpdatePlayButton();
            ResetView();
            UpdateView();

            // since this view handles all the tournament flow, it should know if there is an ongoing auto heart purchase
            if (TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData != null)
            {
                // we need to show the loading and hide this view completely
                this.HideCanvasAndShowMask();
                this.mediator.LoadingWidgetController.ShowLoadingWidget(90, 0.3f);
                this.playButton.SetState(ButtonState.Hidden);
            }
        }

        /// <summary>
        /// The show and hide mask helpers call this pair, so the chest panel is enabled and
        /// disabled along with the dimmed UI.
        /// </summary>
        private void EnableChestPanel()
        {
            mediator.PeakLogger.I("Enabling tournament chest panel.");
            chestPanelView.Enable();
        }

        private void DisableChestPanel()
        {
            mediator.PeakLogger.I("Disabling tournament chest panel.");
            chestPanelView.Disable();
        }

        /// <summary>
        /// Runs after the start response. The path is drawn while the UI is dimmed and the spent
        /// currency is shown; after 4.8 s the UI returns, the profile scales in from zero over 0.75
        /// s, and the play button scales in after a 0.75 s delay, as the profile finishes.
        /// </summary>
        IEnumerator<float> TournamentStart() {
            playButton.SetState(ButtonState.Hidden);
            UpdateChest();
            waypointManager.ShowPath();
            HideCanvasAndShowMask();
            rewardView.ShowCurrencySpent(tournament.StartingAmount, tournament.StartingCurrency);

            yield return Timing.WaitForSeconds(4.8f);

            ShowCanvasAndHideMask();
            profile.Show(false);
            profile.transform.localScale = GinRummyConstants.VECTOR_ZERO;
            profile.transform.DOScale(GinRummyConstants.VECTOR_ONE, 0.75f).SetEase(Ease.OutBack);

            playButton.SetState(ButtonState.Play);
            playButton.transform.localScale = GinRummyConstants.VECTOR_ZERO;
            playButton.SetText("<size=70>PLAY</size>");
            playButton.transform.DOScale(1, 1).SetDelay(0.75f);
        }

        /// <summary>
        /// Timeline: 1 s pause, then the chest animates; 5 s later come the fireworks and the chip
        /// counter; 3.5 s after that the sound loop starts and the button becomes Collect. Collect
        /// is therefore available about 9.5 s after the sequence begins.
        /// </summary>
        IEnumerator<float> TournamentVictory() {
            EnableStaticCanvasInteraction();
            HideCanvasAndShowMask();
            prizeImage.Hide();
            playButton.SetState(ButtonState.Hidden);

            yield return Timing.WaitForSeconds(1f);

            chest.AnimateVictory();
            this.mediator.AudioManager.PlaySfx("Tournament Victory Start", true);

            yield return Timing.WaitForSeconds(5.0f);

            ShowFireworks();
            rewardView.ShowCounterOnly(tournament.ChipsToEarn, 2f, 2.5f);
            yield return Timing.WaitForSeconds(3.5f);

            // The handle is kept so OnCollectPressed can stop the endless loop.
            tournamentVictorySoundLoopHandle = Timing.RunCoroutine(TournamentVictorySoundLoop());

            this.playButton.SetText(string.Format("COLLECT \n<sprite=1>{0}", this.tournament.ChipsToEarn.ToChipFormat("," , false, true, true, true)));
            playButton.SetState(ButtonState.Collect);
        }

        /// <summary>
        /// Plays the heart-loss animation with the UI dimmed, then restores the UI after 4 s.
        /// </summary>
        IEnumerator<float> GameLost() {
            HideCanvasAndShowMask();
            playButton.SetState(ButtonState.Hidden);
            profile.Show(false);
            profile.PlayHeartLoseAnimation(0.5f);
            this.mediator.AudioManager.PlaySfx("Tournament Lost Game", true);

            yield return Timing.WaitForSeconds(4f);

            EnableStaticCanvasInteraction();
            ShowCanvasAndHideMask();
            UpdatePlayButton();
            tournamentHeader.Show();
            ShowLevelUpPopupIfNecessary();

            // When this loss ends the tournament for the player, the profile is hidden, a
            // chance-to-continue request is sent, and both canvases stay non-interactive while it
            // is pending.
            if (tournament.IsPlayerTournamentLost)
            {
                profile.Hide();
                mediator.SendChanceToContinueRequest();
                DisableStaticCanvasInteraction();
                DisableDynamicCanvasInteraction();
            }
        }

        /// <summary>
        /// The profile's 5.8 s move matches the 5.8 s wait, so the UI returns as the move ends.
        /// Input stays disabled through the gift animation, for a total of 0.5 + 5.8 + 2 = 8.3 s
        /// plus the gift's own length.
        /// </summary>
        IEnumerator<float> GameWon() {
            DisableStaticCanvasInteraction();
            HideCanvasAndShowMask();
            profile.MoveNext(5.8f);
            playButton.SetState(ButtonState.Hidden);

            yield return Timing.WaitForSeconds(0.5f);

            this.mediator.ShowWinPopup();
            this.ShowFireworks();
            this.mediator.AudioManager.PlaySfx("Tournament Win Game", true);

            yield return Timing.WaitForSeconds(5.8f);

            ShowCanvasAndHideMask();
            // ShowCanvasAndHideMask just set isClickable to true; this turns it off again until
            // the gift animation is done.
            profile.isClickable = false;

            yield return Timing.WaitForSeconds(2);

            // A gift that is neither chips nor a chest is not animated.
            TournamentClaimedGift gift = tournament.ClaimedGift;
            if (gift != null)
            {
                if (gift.IsChip())
                {
                    animateGiftHandle = Timing.RunCoroutine(AnimateChipGift());
                    yield return Timing.WaitUntilDone(animateGiftHandle);
                }
                else if (gift.isChest)
                {
                    animateGiftHandle = Timing.RunCoroutine(AnimateChestGift());
                    yield return Timing.WaitUntilDone(animateGiftHandle);
                }
            }

            EnableStaticCanvasInteraction();
            profile.isClickable = true;
            UpdatePlayButton();
            tournamentHeader.Show();
            this.mediator.AudioManager.PlayMusic("Tournament Music");
            ShowLevelUpPopupIfNecessary();
        }

        /// <summary>
        /// The model's ClaimedGift is cleared after the chests are claimed, so a later GameWon will
        /// not animate the same gift again.
        /// </summary>
        IEnumerator<float> AnimateChestGift() {
            
            yield return Timing.WaitForSeconds(0.5f);
            
            TournamentClaimedGift claimedGift = tournament.ClaimedGift;
            chestPanelView.ClaimChests(true);
            // The step is read before ClaimedGift is set to null; the 1 s wait then uses this
            // copy.
            int step = claimedGift.step;
            tournament.ClaimedGift = null;
            
            yield return Timing.WaitForSeconds(1f);
            
            waypointManager.SetStepActive(step);
            profile.Show(false);
        }

    
        /// <summary>
        /// Sends the analytics event, dims the UI, activates the gift's waypoint step and flies
        /// coins from that step's position. The reward view follows after 1 s, and the UI returns 7
        /// s later, about 8.7 s in all.
        /// </summary>
        IEnumerator<float> AnimateChipGift() {

            TournamentClaimedGift claimedGift = tournament.ClaimedGift;
            this.mediator.TournamentAnalytics.SendGiftWinEvent(claimedGift.chips.ToString());

            yield return Timing.WaitForSeconds(0.7f);

            HideCanvasAndShowMask();
            waypointManager.SetStepActive(claimedGift.step);

            this.mediator.AudioManager.PlaySfx("Tournament Reward Coin", true);
            giftAnimator.ShowCoinAnimation(claimedGift, waypointManager.GetPosition(claimedGift.step));

            yield return Timing.WaitForSeconds(1f);

            TournamentRewardModel reward = new TournamentRewardModel(claimedGift, 0, 2f, 2.5f, 1f);
            rewardView.Show(reward);

            // Cleared so the gift plays only once.
            tournament.ClaimedGift = null;
            yield return Timing.WaitForSeconds(7f);

            ShowCanvasAndHideMask();
            profile.Show(true);
        }

        /// <summary>
        /// Started from the Collect state at the end of TournamentVictory.
        /// </summary>
        IEnumerator<float> OnCollectPressed()
        {
            // The handle is still the default value if the loop was never started, so there is
            // nothing to kill.
            if (this.tournamentVictorySoundLoopHandle != default(CoroutineHandle))
            {
                Timing.KillCoroutines(tournamentVictorySoundLoopHandle);
                this.mediator.AudioManager.StopSfx("Tournament Victory Loop");
            }

            this.mediator.AudioManager.PlaySfx("Tournament Victory Finish", true);
            this.ShowFireworks();
            playButton.CompleteAnimation();
            // The chest resumes only after the 0.4 s shrink tween completes.
            playButton.transform.DOScale(0, 0.4f).SetEase(Ease.InBack).OnComplete(() => chest.ResumeAnimation());

            yield return Timing.WaitForSeconds(1f);

            TournamentRewardModel reward = new TournamentRewardModel(TournamentClaimedGift.GetChipGift(tournament.ChipsToEarn), 0, 2f, 0f, 5f);
            rewardView.Show(reward);

            yield return Timing.WaitForSeconds(9f);

            // About 10 s after Collect is pressed, the join-tournament request is sent with true.
            mediator.SendJoinTournamentRequest(true);
        }

        /// <summary>
        /// Never ends on its own; it is stopped only by OnCollectPressed or KillAllHandles. It
        /// replays the clip every 8.071 s.
        /// </summary>
        IEnumerator<float> TournamentVictorySoundLoop()
        {
            while (true)
            {
                this.mediator.AudioManager.PlaySfx("Tournament Victory Loop", false);
                yield return Timing.WaitForSeconds(8.071f);
            }
        }

        private void DisableStaticCanvasInteraction()
        {
            staticCanvasGroup.interactable = false;
        }

        public void EnableStaticCanvasInteraction()
        {
            staticCanvasGroup.interactable = true;
        }

        private void DisableDynamicCanvasInteraction()
        {
            dynamicCanvasGroup.interactable = false;
        }

        public void EnableDynamicCanvasInteraction()
        {
            dynamicCanvasGroup.interactable = true;
        }

        /// <summary>
        /// HideMatchmaker also restores the canvas and refreshes the play button, so this leaves
        /// the view in a neutral state.
        /// </summary>
        void ResetView()
        {
            rulesView.CloseTournamentView();
            ResetPlayButtonScale();
            HideMatchmaker();
            HideFriends();
        }

        private void HideFriends()
        {
            friendScroller.Hide();
        }

        void ShowFriends()
        {
            friendScroller.Show(true);
        }

        /// <summary>
        /// A won tournament shows a closed chest and returns before the prize image is shown; every
        /// other state shows an open chest and the chips to earn.
        /// </summary>
        void UpdateChest()
        {
            if (tournament.IsPlayerTournamentWon)
            {
                chest.SetAsClosed();
                return;
            }

            if (tournament.IsPlayerTournamentActive)
            {
                chest.SetAsOpen();
            }
            else if (tournament.IsPlayerTournamentLost)
            {
                chest.SetAsOpen();
            }
            else
            {
                chest.SetAsOpen();
            }
            
            prizeImage.Show(tournament.ChipsToEarn);
        }

        /// <summary>
        /// LastTournamentGameResult is read and then reset to NO_ENDING, so each sequence plays
        /// once per return from a game. Order matters: if the last game was won and that win
        /// completed the tournament, IsPlayerTournamentWon is checked first, so TournamentVictory
        /// plays instead of GameWon.
        /// </summary>
        void UpdateView() {
            GameModel gameModel = this.mediator.GameModel;
            bool lastTournamentGameLost = gameModel.LastTournamentGameResult.Equals(GameEndType.LOST_GAME_TOURNAMENT_SCENE);
            bool lastTournamentGameWon = gameModel.LastTournamentGameResult.Equals(GameEndType.WON_GAME_TOURNAMENT_SCENE);
            gameModel.LastTournamentGameResult = GameEndType.NO_ENDING;

            if (tournament.IsPlayerTournamentWon)
            {
                gameModel.IsOpponentLeft = false;
                this.mediator.PeakLogger.I("Scene loaded after tournament completed successfully.");
                this.mediator.SendTournamentWinEvent();
                tournamentVictoryHandle = Timing.RunCoroutine(TournamentVictory());
            }
            else if (lastTournamentGameLost)
            {
                gameModel.IsOpponentLeft = false;
                this.mediator.PeakLogger.I("Scene loaded after a loss.");
                gameLostHandle = Timing.RunCoroutine(GameLost());
            }
            else if (lastTournamentGameWon)
            {
                this.mediator.PeakLogger.I("Scene loaded after a victory.");
                gameWonHandle = Timing.RunCoroutine(GameWon());
            }
            else
            {
                if (tournament.IsPlayerTournamentActive)
                {
                    profile.Show(true);
                }
                else if (tournament.IsPlayerTournamentLost)
                {
                    // Skipped while an automatic heart purchase is in progress, because SceneShown
                    // handles that case with the loading widget.
                    if (TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData == null)
                    {
                        mediator.SendChanceToContinueRequest();
                    }
                }
                else if (tournament.IsPlayerTournamentNotStarted)
                {
                    ShowFriendsAfterTournamentLoss();
                }


                EnableStaticCanvasInteraction();
                ShowCanvasAndHideMask();
                tournamentHeader.Show();
                ShowLevelUpPopupIfNecessary();

                this.mediator.PeakLogger.I("Scene loaded from lobby.");
            }

            // Runs after every branch, including the timed sequences.
            CheckFriendListUpdate();
        }

        /// <summary>
        /// Requests friends only when PreviousSessionWinCount is from 0 up to StepSize minus 1;
        /// negative values and values of StepSize or more are skipped.
        /// </summary>
        private void ShowFriendsAfterTournamentLoss()
        {
            if (this.tournament.PreviousSessionWinCount > -1 &&
                this.tournament.PreviousSessionWinCount < TournamentConstants.StepSize)
            {
                this.friendScroller.RequestFriends();
            }
        }

        private void CheckFriendListUpdate()
        {
            // PlayerPrefs.GetInt returns 0 when the key is missing, so the badge appears until
            // OnFriendsButtonPressed has stored 1.
            bool isOpenedBefore = PlayerPrefs.GetInt("TournamentFriendsShown") == 1;
            if (this.tournament.HasUpdateForFriendList || !isOpenedBefore)
            {
                ShowFriendsUpdatedBadge();
            }
        }

        #region SceneListener Methods
        public void Init(TournamentSceneMediator tournamentMediator)
        {
            mediator = tournamentMediator;
            tournament = mediator.TournamentModel;
        }

        void UpdatePath()
        {
            waypointManager.ShowPath();
        }

        void UpdateHeader()
        {
            tournamentHeader.SetHeaderText(tournament.RemainingTime, tournament.LatestRemainingTimeUpdate);
        }

        /// <summary>
        /// Chip tournaments use sprite 1 and gem tournaments use sprite 0; any other currency
        /// leaves the text as it was.
        /// </summary>
        void SetJoinButtonText()
        {
            if (this.tournament.StartingCurrency == Currency.Chip)
            {
                this.playButton.SetText(string.Format("JOIN FOR \n<sprite=1>{0}", this.tournament.StartingAmount.ToChipFormat(",", false, true, true, true)));
            }
            else if (this.tournament.StartingCurrency == Currency.Gem)
            {
                this.playButton.SetText(string.Format("JOIN FOR \n<sprite=0>{0}", this.tournament.StartingAmount.ToChipFormat(",", false, true, true, true)));
            }
        }

        /// <summary>
        /// Maps TournamentState to a text and button state. IsNotStarted shows Join only if the
        /// player can afford it, while Lost always shows Join; Canceled leaves the button
        /// unchanged.
        /// </summary>
        void UpdatePlayButton()
        {
            this.mediator.PeakLogger.I("Updating play button.");
            switch (tournament.State)
            {
                case TournamentState.IsNotStarted:
                    SetJoinButtonText();
                    playButton.SetState(mediator.HasEnoughToStart() ? ButtonState.Join : ButtonState.NotEnoughChips);
                    break;
                case TournamentState.Active:
                    playButton.SetText("<size=70>PLAY</size>");
                    playButton.SetState(ButtonState.Play);
                    break;
                case TournamentState.Won:
                    playButton.SetText("Leave Lucky Vegas");
                    playButton.SetState(ButtonState.Hidden);
                    break;
                case TournamentState.Lost:
                    SetJoinButtonText();
                    playButton.SetState(ButtonState.Join);
                    break;
                case TournamentState.LowLevel:
                    playButton.SetText("UNLOCK AT LEVEL 7");
                    playButton.SetState(ButtonState.LowLevel);
                    break;
                case TournamentState.Canceled:
                    break;
                default:
                    this.mediator.PeakLogger.E("UpdateView failed to handle current state: " + tournament.State);
                    break;
            }
        }
        #endregion

        #region View Methods
        /// <summary>
        /// Registers for the chest, chest info and buy-coins scenes as well, so SceneLoading and
        /// SceneShown also fire around those screens; OnDestroy unregisters the same four types.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            defaultLayerId = SortingLayer.NameToID("Default");
            foregroundLayerId = SortingLayer.NameToID("Foreground");
            overlayLayerId = SortingLayer.NameToID("Overlay");

            PeakDirectorExtension.Register(this, SceneMeta.Type.TOURNAMENT);
            PeakDirectorExtension.Register(this, SceneMeta.Type.CHEST);
            PeakDirectorExtension.Register(this, SceneMeta.Type.CHEST_INFO);
            PeakDirectorExtension.Register(this, SceneMeta.Type.BUY_COINS);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.TOURNAMENT);
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.CHEST);
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.CHEST_INFO);
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.BUY_COINS);
            this.mediator.AudioManager.StopMusic("Tournament Music");
        }

        public void OnBackButtonPressed()
        {
            this.mediator.OnBackButtonPressed();
        }

        /// <summary>
        /// The action depends only on the button's current state, which the sequences and
        /// UpdatePlayButton set.
        /// </summary>
        public void OnPlayButtonPressed()
        {
            switch (playButton.CurrentState)
            {
                case ButtonState.Hidden:
                    break;
                case ButtonState.Join:
                    OnJoinPressed();
                    break;
                case ButtonState.Play:
                    mediator.SendPlayRequest();
                    playNowPressedTime = Time.realtimeSinceStartup;
                    break;
                case ButtonState.NotEnoughChips:
                    OnNotEnoughChipsPressed();
                    break;
                case ButtonState.CancelSearch:
                    float timePressed = Time.realtimeSinceStartup - playNowPressedTime;
                    mediator.SendCancelSearchRequest(timePressed);
                    break;
                case ButtonState.Collect:
                    collectHandle = Timing.RunCoroutine(OnCollectPressed());
                    break;
                case ButtonState.ClaimGift:
                    break;
                case ButtonState.Disabled:
                    break;
                case ButtonState.LowLevel:
                    this.mediator.ShowLowLevelNotification();
                    break;
                default:
                    this.mediator.PeakLogger.E("Play Button failed to handle current state: " + playButton.CurrentState);
                    break;
            }
        }

        /// <summary>
        /// A gem tournament opens the gold-coin purchase; a chip tournament opens the regular one.
        /// </summary>
        void OnNotEnoughChipsPressed()
        {
            notEnoughChipsPressed = true;
            bool isGoldCoin = tournament.StartingCurrency == Currency.Gem;
            mediator.ShowBuyCoins(isGoldCoin);
        }

        /// <summary>
        /// The join request is sent only after the 0.4 s shrink tween completes; CompleteAnimation
        /// first finishes whatever animation the button is running.
        /// </summary>
        void OnJoinPressed()
        {
            friendScroller.Hide();
            playButton.CompleteAnimation();
            playButton.transform.DOScale(0, 0.4f).SetEase(Ease.InBack).OnComplete(() => {
                mediator.SendJoinRequest();
            });
            this.mediator.AudioManager.PlaySfx("Tournament Join", true);
        }

        private void ShowFriendsUpdatedBadge()
        {
            friendsButtonBadge.Show("!");
        }

        private void HideFriendsUpdatedBadge()
        {
            friendsButtonBadge.Hide();
        }

        public void OnRulesButtonPressed()
        {
            HideCanvasAndShowMask();
            playButton.SetState(ButtonState.Hidden);
            friendScroller.Hide();
            rulesView.OpenTournamentView();
        }

        public void OnRulesCloseButtonPressed()
        {
            rulesView.CloseTournamentView();
            UpdatePlayButton();
            ShowCanvasAndHideMask();
        }

        /// <summary>
        /// DOComplete finishes any earlier fades so repeated presses restart cleanly. The tooltip
        /// fades in over 0.4 s, stays until 1.4 s, then fades out by 1.6 s.
        /// </summary>
        public void OnExtraLifeButtonPressed()
        {
            tooltip.DOComplete();
            tooltip.alpha = 0;
            tooltip.DOFade(1, 0.4f);
            tooltip.DOFade(0, 0.2f).SetDelay(1.4f);
        }

        public void OnFriendsButtonPressed() {
            friendScroller.Toggle();
            // The preference is written and the badge hidden only when the toggle left the
            // scroller open.
            if (friendScroller.IsOpen)
            {
                PlayerPrefs.SetInt("TournamentFriendsShown", 1);
                this.HideFriendsUpdatedBadge();
            }
        }

        public void OnCancelSearch()
        {
            HideMatchmaker();
        }

        public void OnTournamentLeave()
        {
            TournamentSceneManager.ChangeSceneToLobby();
        }

        public void OnTournamentStart(TournamentStartResponse response)
        {
            tournamentStartHandle = Timing.RunCoroutine(TournamentStart());
        }

        public void OnTournamentJoin()
        {
        }

        /// <summary>
        /// Refreshes the button and header, restores the UI, and removes any loading widget shown
        /// by SceneShown during an automatic heart purchase.
        /// </summary>
        public void OnTournamentInfo(TournamentInfoResponse infoResponse)
        {
            UpdatePlayButton();
            UpdateHeader();
            ShowCanvasAndHideMask();
            mediator.LoadingWidgetController.HideLoadingWidget();

            if (tournament.IsPlayerTournamentLost)
            {
                profile.Hide();
            }
            else if (tournament.IsPlayerTournamentActive)
            {
                profile.Show(false);
            }
        }

        public void OnTournamentGiftClaimButtonPressed()
        {
        }

        public void OnTournamentCancel()
        {
            TournamentSceneManager.ChangeSceneToLobby();
        }

        // when auto buy lives 
        public void OnBuyLivesWaitForAnimation()
        {
            profile.shouldSetupHeartsWithAnimation = true;
        }

        // we need to hide and show canvases when we show a popup
        public void OnBuyLivesPopupLifetime(bool popupIsShown)
        {
            staticCanvas.gameObject.SetActive(!popupIsShown);
            dynamicCanvas.gameObject.SetActive(!popupIsShown);
        }

        /// <summary>
        /// ShowMatchmaker and HideMatchmaker pair the matchmaker with the dimmed or restored UI.
        /// </summary>
        private void ShowMatchmaker()
        {
            HideCanvasAndShowMask();
            matchmaker.Show();
        }

        private void HideMatchmaker()
        {
            ShowCanvasAndHideMask();
            matchmaker.Hide();
            UpdatePlayButton();

            // Only an active tournament brings the profile back after the search ends.
            if (tournament.IsPlayerTournamentActive)
            {
                profile.Show(false);
            }
        }

        public void OnJoinTable()
        {
            playButton.SetState(ButtonState.Hidden);
            matchmaker.SetOpponent(mediator.GameModel.Opponent);
        }

        public void HandleBackButton() { }

        /// <summary>
        /// Finishes any running fades first so the new fades are not overridden. The dynamic canvas
        /// is forced to full alpha while only the static canvas fades to 0 over 0.5 s, and the mask
        /// fades from clear to 0.66 black over 0.3 s.
        /// </summary>
        void HideCanvasAndShowMask()
        {
            dynamicCanvasGroup.DOComplete();
            dynamicCanvasGroup.alpha = 1;
            staticCanvasGroup.DOComplete();
            canvasBackgroundMask.color = new Color(0, 0, 0, 0);
            canvasBackgroundMask.enabled = true;
            canvasBackgroundMask.DOFade(0.66f, 0.3f);
            staticCanvasGroup.DOFade(0, 0.5f);
            tournamentHeader.Hide();
            profile.isClickable = false;
            DisableChestPanel();
        }

        /// <summary>
        /// Returns early if the mask reference compares to null, which under Unity's equality also
        /// covers a destroyed object. Otherwise both canvases fade back in and the profile becomes
        /// clickable again.
        /// </summary>
        void ShowCanvasAndHideMask()
        {
            if (canvasBackgroundMask == null)
            {
                return;
            }

            dynamicCanvasGroup.DOFade(1, 1f);
            staticCanvasGroup.DOComplete();
            canvasBackgroundMask.enabled = false;
            staticCanvasGroup.DOFade(1, 0.5f);
            tournamentHeader.Show();
            profile.isClickable = true;
            EnableChestPanel();
        }

        void ShowFireworks()
        {
            for (int i = 0; i < fireworksParticles.Length; i++)
            {
                fireworksParticles[i].Play();
            }
        }

        /// <summary>
        /// Example: the player lacks chips, presses the button, buys coins, and the user info
        /// changes. The flag is consumed, and if the player can now afford the tournament, the
        /// button is set to Join and pressed, which runs OnJoinPressed. The flag is cleared even
        /// when the player still cannot afford it, so a later change does not auto-join.
        /// </summary>
        void HandleIfNotEnoughChipsPurchase()
        {
            if (notEnoughChipsPressed)
            {
                notEnoughChipsPressed = false;
                if (mediator.HasEnoughToStart())
                {
                    playButton.SetState(ButtonState.Join);
                    OnPlayButtonPressed();
                }
            }
        }

        void ResetPlayButtonScale()
        {
            playButton.transform.DOComplete();
            playButton.transform.localScale = GinRummyConstants.VECTOR_ONE;
        }

        /// <summary>
        /// The completed-level flag is reset after the popup is presented, so the popup appears
        /// once.
        /// </summary>
        void ShowLevelUpPopupIfNecessary()
        {
            UserModel userModel = mediator.UserModel;
            if (!userModel.HasCompletedLevel())
            {
                return;
            }

            Popup levelUpPopup = mediator.PopupManager.GetLevelUpPopup();
            levelUpPopup.Present();
            userModel.ResetCompletedLevel();
        }

        /// <summary>
        /// The response reaches the chest scene through its metadata under the "ChestOpenResponse"
        /// key.
        /// </summary>
        public void OnChestOpen(ChestOpenResponse response)
        {
            Dictionary<string, System.Object> sceneMetaData = new Dictionary<string, System.Object> {
                            { "ChestOpenResponse", response }
                        };
            GinCamera.AddScene(SceneMeta.Type.CHEST, sceneMetaData);
        }

        private void KillAllHandles()
        {
            Timing.KillCoroutines(tournamentStartHandle);
            Timing.KillCoroutines(tournamentVictoryHandle);
            Timing.KillCoroutines(gameWonHandle);
            Timing.KillCoroutines(gameLostHandle);
            Timing.KillCoroutines(animateGiftHandle);
            Timing.KillCoroutines(collectHandle);
            Timing.KillCoroutines(tournamentVictorySoundLoopHandle);
        }

        /// <summary>
        /// Unlike the fade helpers, HideUI and ShowUI switch instantly and also change raycast
        /// blocking. SceneLoading hides the UI for chest scenes, and SceneShown shows it again when
        /// the previous scene was a chest scene.
        /// </summary>
        private void HideUI()
        {
            staticCanvasGroup.alpha = 0;
            staticCanvasGroup.blocksRaycasts = false;
            staticCanvasGroup.interactable = false;
            dynamicCanvasGroup.alpha = 0;
            dynamicCanvasGroup.blocksRaycasts = false;
            dynamicCanvasGroup.interactable = false;
        }

        private void ShowUI()
        {
            staticCanvasGroup.alpha = 1;
            staticCanvasGroup.blocksRaycasts = true;
            staticCanvasGroup.interactable = true;
            dynamicCanvasGroup.alpha = 1;
            dynamicCanvasGroup.blocksRaycasts = true;
            dynamicCanvasGroup.interactable = true;
        }

        /// <summary>
        /// An open chest panel is toggled closed before the chest scene covers the screen.
        /// </summary>
        public void SceneLoading(SceneMeta.Type type)
        {
            if (type.IsChest() || type.IsChestInfo())
            {
                DisableChestPanel();
                if (chestPanelView.IsOpen)
                {
                    chestPanelView.Toggle();
                }
                HideUI();
            }
        }

        /// <summary>
        /// The canvases are bound to the main camera. The button stays hidden and static input
        /// stays off until SceneShown and UpdateView decide what to show.
        /// </summary>
        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
            if (type.IsTournament())
            {
                staticCanvas.worldCamera = GinCamera.MainCamera;
                dynamicCanvas.worldCamera = GinCamera.MainCamera;
                UpdateChest();
                UpdatePath();
                UpdateHeader();
                playButton.SetState(ButtonState.Hidden);
                DisableStaticCanvasInteraction();
                this.mediator.AudioManager.PlayMusic("Tournament Music");
            }
        }

        /// <summary>
        /// Stops every stored sequence, including the endless victory sound loop.
        /// </summary>
        public void SceneUnloading(SceneMeta.Type type)
        {
            if (type.IsTournament())
            {
                KillAllHandles();
            }
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }
        #endregion

        /// <summary>
        /// Only codes 5, 6, 15 and 16 are handled; any other code is ignored.
        /// </summary>
        public void OnTournamentError(int errorCode)
        {
            switch (errorCode)
            {
                case 5:
                case 6:
                    ResetPlayButtonScale();
                    break;
                case 15:
                    HideMatchmaker();
                    mediator.ShowOpponentNotFoundNotification();
                    break;
                case 16:
                    mediator.ShowTournamentEndPopup();
                    break;
            }
        }

        public void OnReconnect()
        {
            mediator.PeakLogger.I("Trying to reconnect to tournament.");
        }

        public void OnReconnectSuccess()
        {
            ResetView();
            mediator.ShowDefaultNotification("Connection restored.");
            mediator.PeakLogger.I("Reconnecting to tournament has been successful.");
        }

        public void OnReconnectFailed()
        {
            mediator.PeakLogger.I("Reconnecting to tournament has failed.");
        }

        /// <summary>
        /// Hides the button, dims the UI and sends the join-tournament request with true.
        /// </summary>
        public void OnTournamentWillNotContinue()
        {
            mediator.LoadingWidgetController.HideLoadingWidget();
            playButton.SetState(ButtonState.Hidden);
            HideCanvasAndShowMask();
            mediator.SendJoinTournamentRequest(true);
        }

        public void OnTournamentProfilePressed()
        {
            mediator.SendPlayRequest();
        }

        /// <summary>
        /// Switches the button to CancelSearch, so the next press reports the elapsed search time
        /// and cancels.
        /// </summary>
        public void OnTournamentPlayNow()
        {
            friendScroller.Hide();
            ShowMatchmaker();
            playButton.SetState(ButtonState.CancelSearch);
            playButton.SetText("Cancel Search");
            profile.Hide();
        }

        /// <summary>
        /// This is the point where a coin purchase started from NotEnoughChips can trigger an
        /// automatic join.
        /// </summary>
        public void OnUserInfoChange()
        {
            HandleIfNotEnoughChipsPurchase();
        }

        public void OnTournamentShowMask()
        {
            HideCanvasAndShowMask();
        }

        public void OnTournamentHideMask()
        {
            ShowCanvasAndHideMask();
        }
    }
}
