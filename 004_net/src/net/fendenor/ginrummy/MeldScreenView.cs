/*
 * Drives the meld (round result) scene and hands most of its logic to a MeldScreenMediator that
 * Initialize must supply first. Its scene callbacks act only for meld scene types. On load, it
 * reads the round result and the player's cards and prepares the mediator. On show, it fades the
 * UI in and fires the meld-animation FSM event. On unload, it resets the mediator, hides and fades
 * the view, and stops every animation. Doppelganger objects are created per round by
 * PrepareDoppelGangers and handed out one at a time by GetIdleDoppelganger.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using net.fendenor.gaminglib.bezier;
using System.Collections.Generic;
using System;
using DG.Tweening;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.game;
using net.fendenor.ginrummy.meld;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;

namespace net.fendenor.ginrummy {
	public class MeldScreenView : View, SceneListener {
		#region Nested Types
		#region Nested Type: PointBaloon
		[Serializable]
		public struct PointBaloon {
			public GameObject gameObject;
			public Image baloon;
			public BezierSpline path;
			[SerializeField] private TextMeshProUGUI pointsText;
			private int points;
			/// <summary>
			/// The setter also refreshes pointsText. Because PointBaloon is a struct, the new value
			/// is stored only in the copy being assigned, while pointsText is a shared object
			/// reference.
			/// </summary>
			public int Points {
				get { return this.points; }
				set {
					this.points = value;
					this.pointsText.text = this.points.ToString();
				}
			}
		}
		#endregion

		#region Nested Type: Parameter
		public static class SceneParameter {
			public const string GAME_END = "GAME_END";
			public const string CARDS = "CARDS";
		}
		#endregion
		#endregion

		public MeldPanel meldPanel;
		public OpponentCards opponentCards;
		public MeldRightPanel rightPanel;
		public TextMeshProUGUI countdown;
		public GameObject doppelgangerPrefab;
		[SerializeField] private Button leaveButton;
		public GameObject timer;
		[SerializeField] private WinStreakMeter winStreakMeter;
		public BalloonAnimationController balloonAnimation;
		public GinAnimationController ginAnimation;
		public UndercutAnimationController undercutAnimation;
		public JackpotAnimationController jackpotAnimation;
		internal Card[] playerCards;
		private Vector3[] position = new Vector3[11];
		private Vector3[] rotation = new Vector3[11];
		public AnimationCurve cameraPositionCurve;
		public AnimationCurve cameraRotationCurve;
		internal GameObject footer;
		/// <summary>
		/// The list holds every created doppelganger so ResetView can hide them all, while the
		/// stack holds the ones not yet handed out.
		/// </summary>
		private List<Doppelganger> doppelgangers;
		private Stack<Doppelganger> idleDoppelgangers;
		private MeldScreenMediator mediator;
		public ParticleSystem opponentParticle;
		public ParticleSystem playerParticle;
		public TutorialView tutorialView;
		public CanvasGroup canvasGroup;

		/// <summary>
		/// Every scene callback and most methods dereference mediator, so this must run before the
		/// scene events arrive.
		/// </summary>
		internal void Initialize(MeldScreenMediator mediator) {
			this.mediator = mediator;
		}

		public void SceneUnloading(SceneMeta.Type type) {
			if (type.IsMeld()) {
				// The order matters: the unloading flag is set first, state is reset, the view is
				// hidden and faded, and interrupted is flagged before the animations are skipped
				// to their end and then reset.
				this.mediator.unloading = true;
				this.mediator.Reset();
				ResetView();
				FadeOutUI();
				this.mediator.interrupted = true;
				SkipAnimations();
				ResetAnimations();
			}
		}

		public void SceneLoading(SceneMeta.Type type) {
			if (type.IsMeld()) {
				this.mediator.unloading = false;
			}
		}

		public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration) {
			if (type.IsMeld()) {
				RoundFinishResponse roundFinishResponse = this.mediator.gameModel.roundFinishResponse;
				// Scene parameters are read from GinCamera before the null check, so a missing
				// round result still fails after these reads.
				bool noChips = GinCamera.GetParameter<bool>("NO_CHIPS");
				this.playerCards = GinCamera.GetParameter<Card[]>(SceneParameter.CARDS);

				if (roundFinishResponse == null) {
					// A meld scene cannot load without a round result; this exception stops
					// PrepareMediator from being reached.
					throw new ArgumentException("RoundFinishResponse is null.");
				}

				this.mediator.PrepareMediator(roundFinishResponse, noChips, sceneLoadDuration);
			}
		}

		public void SceneShown(SceneMeta.Type type) {
			if (type.IsMeld()) {
				this.mediator.unloading = false;
				FadeInUI();
				// The FSM is told that the meld animation starts only once the scene is visible
				// and the UI is fading in.
				this.mediator.gameModel.StateMachine.HandleEvent(evt: util.statemachine.FsmEvent.APP_MELD_ANIM_START);
			}
		}

		public void SceneUnloaded(SceneMeta.Type type) {
		}

		internal void PrepareDoppelGangers(RoundFinishResponse roundFinishResponse) {
			// Two objects are created per removed card across both hands, e.g. 3 and 2 removed
			// cards give (3 + 2) * 2 = 10. Both hands[0] and hands[1] must exist.
			int count = (roundFinishResponse.roundResult.hands[0].removedCards.Count + roundFinishResponse.roundResult.hands[1].removedCards.Count) * 2;
			this.doppelgangers = new List<Doppelganger>(count);
			this.idleDoppelgangers = new Stack<Doppelganger>(count);
			for (int i = 0; i < count; i++) {
				Doppelganger doppelganger = Instantiate(this.doppelgangerPrefab).GetComponent<Doppelganger>();
				doppelganger.transform.parent = this.meldPanel.transform;
				this.doppelgangers.Add(doppelganger);
				this.idleDoppelgangers.Push(doppelganger);
			}
		}

		internal void SkipAnimations() {
			this.meldPanel.SkipAnimations();
			this.ginAnimation.SkipAnimations();
			this.undercutAnimation.SkipAnimations();
			this.balloonAnimation.SkipAnimations();
			this.jackpotAnimation.SkipAnimations();
		}

		internal void ResetAnimations() {
			this.meldPanel.Reset();
			this.ginAnimation.Reset();
			this.undercutAnimation.Reset();
			this.balloonAnimation.Reset();
			this.jackpotAnimation.Reset();
		}

		internal void ResetView() {
			this.winStreakMeter.gameObject.SetActive(false);
			// The card animations are stopped only if the mediator has created them, and the meld
			// panel is flagged as interrupted first.
			if (this.mediator.cardAnimations != null) {
				this.meldPanel.interrupted = true;
				this.mediator.cardAnimations.Stop();
			}

			this.opponentCards.Reset();
			this.timer.SetActive(false);
			// doppelgangers is assigned only in PrepareDoppelGangers, so that must have run before
			// a reset.
			foreach (Doppelganger doppelganger in this.doppelgangers) {
				doppelganger.gameObject.SetActive(false);
			}
			HideLeaveButton();
		}

		public void AnimateWinStreakMeterIfNecessary() {
			// A user with a null profile is treated as not having lost. Otherwise an unchanged
			// count counts as a loss, e.g. 4 at game start and 4 now hides the meter, while 5 now
			// does not.
			bool hasUserLoss = this.mediator.userModel.user != null && this.mediator.userModel.user.winLoseCount == this.mediator.gameModel.GetPlayerWinCountOnGameStart();
			bool gameEnded = this.mediator.gameModel.endGameResponse != null;
			// The meter shows only when every condition holds, including the game having an
			// end-game response; otherwise it is deactivated.
			bool shouldShowWinStreak = this.mediator.ChestModel.UserChests != null &&
			                           this.mediator.userModel.CanSeeChests &&
			                           !this.mediator.ChestModel.ShouldShowTutorial &&
			                           !this.mediator.gameModel.IsTournamentTable &&
			                           !this.mediator.gameModel.isTutorialActive &&
			                           this.mediator.gameModel.IsGameEligibleForWinStreak &&
			                           !hasUserLoss &&
			                           gameEnded;

			if (shouldShowWinStreak) {
				this.winStreakMeter.gameObject.SetActive(true);
				this.winStreakMeter.Show();
				this.winStreakMeter.ToggleInfoTextVisibility();
			} else {
				this.winStreakMeter.gameObject.SetActive(false);
			}
		}

        public Doppelganger GetIdleDoppelganger() {
            // Stack.Pop throws InvalidOperationException once every prepared doppelganger has been
            // handed out.
            return this.idleDoppelgangers.Pop();
        }

        private void FadeInUI() {
            // DOComplete finishes any running fade first, so fade-in and fade-out tweens never
            // overlap.
            this.canvasGroup.DOComplete();
            this.canvasGroup.DOFade(1.0f, 0.1f);
            // Input is re-enabled at once, not at the end of the 0.1 s fade; FadeOutUI likewise
            // blocks input right away.
            this.canvasGroup.blocksRaycasts = true;
            this.canvasGroup.interactable = true;
        }

        private void FadeOutUI() {
            this.canvasGroup.DOComplete();
            this.canvasGroup.DOFade(0.0f, 0.1f);
            this.canvasGroup.blocksRaycasts = false;
            this.canvasGroup.interactable = false;
        }

        #region LeaveButton
        public void ShowLeaveButton() {
            this.leaveButton.gameObject.SetActive(true);
        }

        private void HideLeaveButton() {
            this.leaveButton.gameObject.SetActive(false);
        }

        public void OnLeaveButtonPressed() {
            // Leaving is handled entirely by the mediator's leave-table signal.
            this.mediator.DispatchLeaveTableSignal();
        }
        #endregion

        public void Deactivate() {
            this.jackpotAnimation.gameObject.SetActive(false);
			this.ginAnimation.gameObject.SetActive(false);
            this.rightPanel.gameObject.SetActive(false);
            // Mediator listeners are removed here and added again in Activate, so calls should
            // alternate to avoid duplicate or missing listeners.
            this.mediator.RemoveListeners();
        }

        public void Activate() {
            // In Activate, listeners are attached before the animation and panel objects are shown
            // again.
            this.mediator.AddListeners();
            this.jackpotAnimation.gameObject.SetActive(true);
			this.ginAnimation.gameObject.SetActive(true);
            this.rightPanel.gameObject.SetActive(true);
        }
	}
}
