/*
 * Drives the deadwood panel's sort buttons and the auto sort switch. It shows one of two button
 * sets depending on whether the auto sort feature is active or on trial. It reacts to signals for
 * the tutorial, trial expiry, unlock, feature updates and the chest panel. Two flags link the
 * tutorial flow: one marks that the tutorial is showing and the other stops the trial from being
 * triggered twice, and RemoveTutorial clears both. As a scene listener, it shows the crown and
 * refreshes the auto sort state when a game scene loads and is shown, and it removes the tutorial
 * when that scene unloads.
 */
using System;
using System.Collections;
using DG.Tweening;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.director;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Wellezo.GinRummyPlus.Signals;

namespace net.fendenor.ginrummy
{
	public class DeadwoodPanel : View, SceneListener
	{
		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public SettingsModel settingsModel { get; set; }

		[Inject]
		public GameModel gameModel { get; set; }

		[Inject]
		public DisplayAutoSortTutorialSignal displayAutoSortTutorialSignal { get; set; }

		[Inject]
		public DisplayAutoSortExpiredSignal displayAutoSortExpiredSignal { get; set; }

		[Inject]
		public AutoSortSwitchedSignal autoSortSwitchedSignal { get; set; }

		[Inject]
		public AutoSortInteractionBlockedSignal autoSortInteractionBlockedSignal { get; set; }

		[Inject]
		public AutoSortUnlockedSignal autoSortUnlockedSignal { get; set; }

		[Inject]
		public LockedFeaturesTriggerTrialSignal lockedFeaturesTriggerTrialSignal { get; set; }

		[Inject]
		public INotificationManager notificationManager { get; set; }
		
		[Inject]
		public ChestPanelToggledSignal ChestPanelToggledSignal { get; set; }
	
		[Inject]
		public UserFeaturesUpdatedSignal UserFeaturesUpdatedSignal { get; set; }


		[SerializeField]
		private GameObject componentsWithAutoSort;

		[SerializeField]
		private GameObject componentsWithoutAutoSort;

		[SerializeField]
		private GameObject timerBackground;

		[SerializeField]
		private RectTransform onText;

		[SerializeField]
		private TextMeshProUGUI timerText;

		[SerializeField]
		private SwitchSlider autoSortSwitch;

		[SerializeField]
		private Button runSortButtonWithAutoSort;

		[SerializeField]
		private Button groupSortButtonWithAutoSort;

		[SerializeField]
		private Button runSortButtonWithoutAutoSort;

		[SerializeField]
		private Button groupSortButtonWithoutAutoSort;

		[SerializeField]
		private AutoSortUnlockView autoSortUnlockView;

		[SerializeField]
		private GameMeldSharedCanvas gameMeldSharedCanvas;

	    [SerializeField]
	    private Crown crown;

        [SerializeField]
	    private CanvasGroup canvasGroup;

		/// <summary>
		/// True while the auto sort tutorial is on screen; while it is set, requests to re-enable
		/// the sort buttons are ignored.
		/// </summary>
		private bool autoSortTutorialDisplayed;
		/// <summary>
		/// Set when a blocked switch tap triggers the trial, so more taps dispatch nothing until
		/// RemoveTutorial clears it.
		/// </summary>
		private bool autoSortTrialTriggered;
		private Countdown countdown;

		/// <summary>
		/// Returns the run-sort button from whichever button set is currently active.
		/// </summary>
		public Button RunSortButton
		{
			get
			{
				return componentsWithAutoSort.activeSelf ? runSortButtonWithAutoSort : runSortButtonWithoutAutoSort;
			}
		}

		public Button GroupSortButton
		{
			get
			{
				return componentsWithAutoSort.activeSelf ? groupSortButtonWithAutoSort : groupSortButtonWithoutAutoSort;
			}
		}

		public void SetButtonsInteractable(bool interactable)
		{
			// While the tutorial is showing, only disabling takes effect, so the buttons stay
			// locked until the tutorial is removed.
			if (interactable && autoSortTutorialDisplayed)
			{
				return;
			}

			runSortButtonWithAutoSort.interactable = interactable;
			groupSortButtonWithAutoSort.interactable = interactable;
			runSortButtonWithoutAutoSort.interactable = interactable;
			groupSortButtonWithoutAutoSort.interactable = interactable;
		}

		public void SetAutoSortComponentsVisible(bool visible)
		{
			componentsWithAutoSort.SetActive(visible);
			componentsWithoutAutoSort.SetActive(!visible);
		}

		public bool ShouldDisplayAutoSort()
		{
			// A missing user model, feature set or auto sort entry means the feature is not shown.
			if (userModel == null || 
				userModel.features == null ||
				userModel.features.auto_card_sort == null)
			{
				return false;
			}

			// Shown when the feature is active now or trials remain. For example, trial_count 2
			// with ActiveNow false shows the set with the switch.
			return userModel.features.auto_card_sort.ActiveNow || userModel.features.auto_card_sort.trial_count > 0;
		}

		protected override void Awake()
		{
			base.Awake();
			countdown = timerText.gameObject.GetComponent<Countdown>();
		}

		protected override void Start()
		{
			base.Start();
			// The state is applied before the switch delegates and signal listeners are attached.
			CheckAutoSortState();
			autoSortSwitch.switchDelegate = AutoSortSwitched;
			autoSortSwitch.interactionBlockDelegate = AutoSortInteractionBlocked;

			displayAutoSortTutorialSignal.AddListener(OnDisplayAutoSortTutorial);
			displayAutoSortExpiredSignal.AddListener(OnDisplayAutoSortExpired);
			ChestPanelToggledSignal.AddListener(OnChestPanelToggled);
			autoSortUnlockedSignal.AddListener(OnAutoSortUnlock);
			UserFeaturesUpdatedSignal.AddListener(OnUserFeaturesUpdated);

			this.GameSceneRegister();
		}

		private void OnChestPanelToggled(ChestPanelState state)
		{
			// The panel is hidden through its canvas group rather than deactivated, so its
			// listeners and coroutines keep running while the chest panel is open.
			if (state.opened)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}

		private void Show()
		{
			canvasGroup.alpha = 1;
			canvasGroup.blocksRaycasts = true;
		}
		
		private void Hide()
		{
			canvasGroup.alpha = 0;
			canvasGroup.blocksRaycasts = false;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			displayAutoSortTutorialSignal.RemoveListener(OnDisplayAutoSortTutorial);
			displayAutoSortExpiredSignal.RemoveListener(OnDisplayAutoSortExpired);
			autoSortUnlockedSignal.RemoveListener(OnAutoSortUnlock);
			ChestPanelToggledSignal.RemoveListener(OnChestPanelToggled);
			UserFeaturesUpdatedSignal.RemoveListener(OnUserFeaturesUpdated);
			this.GameSceneUnregister();
		}

		private void OnUserFeaturesUpdated()
		{
			CheckAutoSortState();
		}

		private void CheckAutoSortState()
		{
			// Skipped while the game tutorial runs, leaving the current layout untouched.
			if (gameModel.isTutorialActive)
			{
				return;
			}

			var featureActive = ShouldDisplayAutoSort();
			componentsWithAutoSort.SetActive(featureActive);
			componentsWithoutAutoSort.SetActive(!featureActive);

			// The switch is usable only when the feature is active now; remaining trials alone
			// show the switch but keep it locked.
			var trialActive = featureActive && userModel.features.auto_card_sort.ActiveNow;

			if (!trialActive)
			{
				// Forces a stored "on" setting back to off when the feature is not active, so auto
				// sort cannot stay on after it ends.
				settingsModel.AutoSortOn = false;
			}

			autoSortSwitch.Initialize(settingsModel.AutoSortOn);
			autoSortSwitch.EnableInteraction(trialActive);

			// Manual sort buttons are disabled while auto sort is on, and enabled otherwise.
			runSortButtonWithAutoSort.interactable = !settingsModel.AutoSortOn;
			groupSortButtonWithAutoSort.interactable = !settingsModel.AutoSortOn;

			if (trialActive)
			{
				SetRemainingTime();
			}
		}

		private void SetRemainingTime()
		{
			// A lifetime feature needs no timer, so the "on" label is centred at y 0 instead of
			// being raised to 13 above the timer.
			if (userModel.features.auto_card_sort.IsLifetime)
			{
				timerBackground.SetActive(false);
				timerText.gameObject.SetActive(false);
				onText.anchoredPosition = new Vector2(onText.anchoredPosition.x, 0);
				return;
			}

			timerBackground.SetActive(settingsModel.AutoSortOn);
			timerText.gameObject.SetActive(settingsModel.AutoSortOn);
			onText.anchoredPosition = new Vector2(onText.anchoredPosition.x, 13);
			
			var remainingTimeSpan = userModel.features.auto_card_sort.RemainingTimeSpan;

			// Runs when the countdown ends. It acts only if the timer background still exists and
			// is visible, then turns the switch off and locks it.
			Action callback = () =>
			{
				if (timerBackground != null && timerBackground.activeSelf)
				{
					timerText.gameObject.SetActive(false);
					timerBackground.SetActive(false);
					autoSortSwitch.Initialize(false);
					autoSortSwitch.EnableInteraction(false);
				}
			};

			countdown.SetRemainingTime(remainingTimeSpan);
			countdown.StartCountdown(callback, "Ends in {0:00}:{1:00}:{2:00}");
		}

		private void OnDisplayAutoSortTutorial(string message)
		{
			autoSortTutorialDisplayed = true;

			const float duration = 0.75f;
			
			// If the auto sort set is already visible, the notification and arrow appear at once.
			// Otherwise the panel slides down by its own height over 0.75 s, swaps button sets,
			// slides back and only then shows them.
			if (componentsWithAutoSort.activeSelf)
			{
				notificationManager.ShowNotification(message, 0, Notification.NotificationId.AutoSortTrial);
				GreenArrow.Add(autoSortSwitch.gameObject, GreenArrow.ArrowDirection.Down);
			}
			else
			{
				var rectTransform = gameObject.GetComponent<RectTransform>();
				rectTransform.DOAnchorPosY(-rectTransform.rect.height, duration).OnComplete(() =>
				{
					componentsWithAutoSort.SetActive(true);
					componentsWithoutAutoSort.SetActive(false);

					rectTransform.DOAnchorPosY(0, duration);
					notificationManager.ShowNotification(message, 0, Notification.NotificationId.AutoSortTrial);
					GreenArrow.Add(autoSortSwitch.gameObject, GreenArrow.ArrowDirection.Down);
				});
			}

			// Sort buttons are locked and the meld canvas hidden during the tutorial.
			// RemoveTutorial restores them.
			runSortButtonWithAutoSort.interactable = false;
			groupSortButtonWithAutoSort.interactable = false;
			autoSortSwitch.ChangeDisabledColor(Color.white);

			gameMeldSharedCanvas.Hide();
		}

		private void OnDisplayAutoSortExpired(bool isTrigger)
		{
			settingsModel.AutoSortOn = false;
			autoSortSwitch.Initialize(false);
			autoSortSwitch.EnableInteraction(false);

			// Without locked-feature data for auto sort, the switch is only turned off and no
			// unlock view is offered.
			if (userModel == null ||
				userModel.lockedFeatures == null || 
				userModel.lockedFeatures.data == null ||
				userModel.lockedFeatures.data.auto_card_sort == null ||
				userModel.lockedFeatures.data.auto_card_sort.Length == 0)
			{
				return;
			}

			var message = "Ooops...Auto Sort is over.\nWould you like to continue have the upper hand against the rivals?";
			// A trial expiry uses the wording for the trial being over.
			if (isTrigger)
			{
				message = "Ooops...Auto Sort Trial is over.\nWould you like to continue have the upper hand against the rivals?";
			}
			
			autoSortUnlockView.SetInfoText(message);
			autoSortUnlockView.Open(0.3f);
		}

		private void OnAutoSortUnlock()
		{
			// StartCoroutine fails on an inactive object, so an inactive panel ignores the unlock.
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			componentsWithAutoSort.SetActive(true);
			componentsWithoutAutoSort.SetActive(false);
			runSortButtonWithAutoSort.interactable = false;
			groupSortButtonWithAutoSort.interactable = false;
			autoSortSwitch.EnableInteraction(true);
			autoSortSwitch.Initialize(true);
			SetRemainingTime();
			// The trial notification is replaced by an unlock notification, and the tutorial is
			// cleared after 1 second.
			notificationManager.RemoveNotificationsWithId(Notification.NotificationId.AutoSortTrial);
			notificationManager.ShowNotification("Good Luck! I am pretty sure that AUTO SORT feature help you knock'em all easily!", 10, Notification.NotificationId.AutoSortUnlock);
			GreenArrow.Remove(autoSortSwitch.gameObject);
			StartCoroutine(RemoveTutorialDelayed(1));
		}

		/// <summary>
		/// Called through the switch delegate when the user flips the switch. It stores the
		/// setting, broadcasts it and shows the timer only when the switch is on and the feature is
		/// not lifetime.
		/// </summary>
		public void AutoSortSwitched(bool isOpen)
		{
			settingsModel.AutoSortOn = isOpen;
			autoSortSwitchedSignal.Dispatch(isOpen);
			runSortButtonWithAutoSort.interactable = !isOpen;
			groupSortButtonWithAutoSort.interactable = !isOpen;

			var isLifetime = userModel.features.auto_card_sort.IsLifetime;
			timerBackground.SetActive(isOpen && !isLifetime);
			timerText.gameObject.SetActive(isOpen && !isLifetime);
		}

		private void AutoSortInteractionBlocked()
		{
			// Called when the user taps the locked switch; after a trial has been triggered, more
			// taps do nothing.
			if (autoSortTrialTriggered)
			{
				return;
			}

			// During the tutorial, a feature marked as a trigger starts the trial once and clears
			// the tutorial after 3 seconds. Otherwise, if locked-feature data exists, the unlock
			// view opens.
			if (userModel != null &&
				userModel.features != null &&
				userModel.features.auto_card_sort != null &&
				userModel.features.auto_card_sort.trigger &&
				autoSortTutorialDisplayed)
			{
				autoSortTrialTriggered = true;
				lockedFeaturesTriggerTrialSignal.Dispatch("auto_card_sort_trial");
				StartCoroutine(RemoveTutorialDelayed(3));
			}
			else if(userModel != null &&
				userModel.lockedFeatures != null &&
				userModel.lockedFeatures.data != null &&
				userModel.lockedFeatures.data.auto_card_sort != null &&
				userModel.lockedFeatures.data.auto_card_sort.Length > 0)
			{
				autoSortUnlockView.SetInfoText("WOULD YOU LIKE TO\nUNLOCK AUTO SORT\nAND WIN MORE LIKELY?");
				autoSortUnlockView.Open(0.3f);
			}
		}

		private void RemoveTutorial()
		{
			notificationManager.RemoveNotificationsWithId(Notification.NotificationId.AutoSortTrial);
			GreenArrow.Remove(autoSortSwitch.gameObject);
			autoSortInteractionBlockedSignal.Dispatch();
			// Restores the semi-transparent grey disabled colour in place of the white used during
			// the tutorial.
			autoSortSwitch.ChangeDisabledColor(new Color(0.79f, 0.79f, 0.79f, 0.5f));

			if (autoSortTutorialDisplayed)
			{
				// The meld canvas is shown again only if the tutorial had hidden it.
				gameMeldSharedCanvas.Show();
			}

			if (!settingsModel.AutoSortOn)
			{
				SetButtonsInteractable(true);
			}

			// Both flags are cleared at the end, so a new tutorial or trial trigger can run again.
			autoSortTrialTriggered = false;
			autoSortTutorialDisplayed = false;
		}

		private IEnumerator RemoveTutorialDelayed(int delay)
		{
			// Waits for the given seconds before removing the tutorial; 1 after an unlock and 3
			// after a trial trigger.
			yield return new WaitForSeconds(delay);
			RemoveTutorial();
		}

	    private void ShowCrown()
	    {
	        if (userModel.user != null)
	        {
	            // No crown is shown when the user model has no user.
	            crown.Show(userModel.user, CrownSize.Default);
	        }
        }

	    /// <summary>
	    /// Required by SceneListener; nothing happens while a scene is loading.
	    /// </summary>
	    public void SceneLoading(SceneMeta.Type type)
	    {
	        
	    }

	    public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
	    {
	        // Only game scenes show the crown.
	        if (type.IsGame())
	        {
                ShowCrown();
	        }

	    }

	    public void SceneShown(SceneMeta.Type type)
	    {
	        if (type.IsGame())
	        {
	            // Re-applies the auto sort state each time a game scene is shown, because the
	            // feature or its trial may have changed since the last game.
	            CheckAutoSortState();
	        }
	    }

	    public void SceneUnloading(SceneMeta.Type type)
	    {
	       if (type.IsGame())
	        {
                // Leaving a game scene clears any tutorial notification, arrow and flags still
                // pending.
                RemoveTutorial();
            }
	    }

	    /// <summary>
	    /// Required by SceneListener; nothing is done after unloading.
	    /// </summary>
	    public void SceneUnloaded(SceneMeta.Type type)
	    {
	        
	    }
	}
}
