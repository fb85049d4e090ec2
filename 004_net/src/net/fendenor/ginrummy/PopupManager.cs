/*
 * Creates, queues, shows and dismisses the game's popups from prefabs loaded under Resources.
 * Popup instances come either from lazily built pools or from a fresh instantiation under the
 * canvas tagged "TopCanvas". ShowPopup either presents a popup at once or queues it, and a queued
 * popup is shown only when no popup is active. DismissPopup hides a popup and raises the dismissed
 * and all-closed signals, while PopupDismissed returns the instance to its pool or destroys it and
 * then moves the queue on. The injected signals, logger and background controller must be set
 * before popups are shown or dismissed, because those paths call them without null checks.
 */
using net.fendenor.gaminglib;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.pooling;
using UnityEngine;
using System.Collections.Generic;
using Wellezo.GinRummyPlus.Gifts;
using Wellezo.GinRummyPlus;

namespace net.fendenor.ginrummy
{
	public class PopupManager : IPopupManager
	{
		#region private members

		/// <summary>
		/// Parent transform for every popup instance that GetPopup creates; it is null if no object
		/// carries the tag when the constructor runs.
		/// </summary>
		private GameObject popupCanvas;

		/// <summary>
		/// Handles back buttom click for android phones.
		/// </summary>
		private BackButtonManager backButtonManager;

		#region pools

		/// <summary>
		/// Each pool is null until its matching getter is first called, and PopupDismissed skips
		/// any pool that is still null.
		/// </summary>
		Pool<InfoPopup> infoPopupPool;
		Pool<StatefulInfoPopup> statefulInfoPopupPool;
		Pool<GameStartPopup> gameStartPopupPool;
		Pool<UserProfilePopup> userProfilePopupPool;
		Pool<ConfirmPopup> confirmPopupPool;
		Pool<StatefulConfirmPopup> statefulConfirmPopupPool;
		Pool<ChallengePopup> challengePopupPool;
		Pool<GameEndPopup> gameEndPopupPool;
		Pool<WinPopup> winPopupPool;
		Pool<AccountSelectionPopup> accountSelectionPopupPool;
		
		Pool<BuyLifeToContinueTournamentPopup> buyLifeToContinueTournamentPopupPool;
		Pool<BuyLifeTournamentPopup> buyLifeTournamentPopupPool;
		Pool<ConfirmTournamentPopup> confirmTournamentPopupPool;
		Pool<InviteFriendsTournamentPopup> inviteFriendsTournamentPopupPool;
		Pool<WinTournamentPopup> winTournamentPopupPool;

		Pool<PrivateTableChallengePopup> privateTableChallengePopupPool;

		Pool<ChestPopup> chestPopupPool;
		
		Pool<AdInsistPopup> adInsistPopupPool;

		Pool<RALobbyButtonPopup> raLobbyButtonPopupPool;
		
		Pool<ChestsFullWarningPopup> chestsFullWarningPopupPool;

		Pool<GiftRemovePopup> giftRemovePopupPool;

		Pool<WinStreakRecoverPopup> winStreakRecoverPopupPool;


		#endregion

		#region prefabs

		/// <summary>
		/// Filled once by LoadPopupPrefabs in the constructor; a field stays null when the resource
		/// is missing or is not a GameObject, because of the `as` cast.
		/// </summary>
		GameObject infoPopupPrefab;
		GameObject statefulInfoPopupPrefab;
		GameObject gameStartPopupPrefab;
		GameObject userProfilePopupPrefab;
		GameObject dailyBonusPopupPrefab;
		GameObject confirmPopupPrefab;
		GameObject statefulConfirmPopupPrefab;
		GameObject challengePopupPrefab;
		GameObject gameEndPopupPrefab;
		GameObject winPopupPrefab;
		GameObject tutorialWarningPopupPrefab;
		GameObject accountSelectionPopupPrefab;
		GameObject platformLoginConfirmPopupPrefab;

		GameObject buyLifeToContinueTournamentPopupPrefab;
		GameObject buyLifeTournamentPopupPrefab;
		GameObject confirmTournamentPopupPrefab;
		GameObject inviteFriendsTournamentPopupPrefab;
		GameObject winTournamentPopupPrefab;

		GameObject userAgreementPopupPrefab;

		GameObject privateTableChallengePopupPrefab;

		GameObject chestPopupPrefab;

		GameObject adInsistPopupPrefab;

		GameObject raLobbyButtonPopupPrefab;

		GameObject rewardedAdPopupPrefab;
		
		GameObject rewardedAdTournamentPopupPrefab;
		
		GameObject rewardedAdClosedPopupPrefab;
		
		GameObject chestsFullWarningPopupPrefab;

		GameObject giftRemovePopupPrefab;

		GameObject winStreakRecoverPopupPrefab;
		#endregion

		#endregion

		/// <summary>
		/// Waiting popups. A linked list lets High priority entries go to the front and lets
		/// DismissPopup or PresentPopup remove an entry from any position.
		/// </summary>
		private LinkedList<IPopup> popupQueue = new LinkedList<IPopup>();
		/// <summary>
		/// Shown popups in order of activation, so the last entry is the most recent one, which
		/// HandleBackButtonPress targets.
		/// </summary>
		private List<IPopup> activePopups = new List<IPopup>();

		/// <summary>
		/// Guards the changes made to both lists; the count properties, CheckQueue and
		/// CloseAllPopups read the lists without it.
		/// </summary>
		private object queueLock = new object();

		public PopupManager()
		{			
			popupCanvas = GameObject.FindWithTag("TopCanvas");

			// With no main camera, backButtonManager stays null and every later Register or
			// Unregister call is skipped.
			if (GinCamera.MainCamera != null)
			{
				backButtonManager = GinCamera.MainCamera.GetComponent<BackButtonManager>();
			}

			// Prefabs load before any injection happens, so this step must not use the injected
			// members below.
			LoadPopupPrefabs();
		}

#region Injections
		/// <summary>
		/// The injected members are used without null checks in PresentPopup, DismissPopup and
		/// GetStatefulInfoPopup.
		/// </summary>
		[Inject]
		public IPeakLogger logger { get; set; }

		[Inject]
		public TransparentBackgroundController transparentBackgroundController { get; set; }

		[Inject]
		public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }

		[Inject]
		public AllPopupsClosedSignal allPopupsClosedSignal { get; set; }

		[Inject]
		public PopupDisplayedSignal popupDisplayedSignal { get; set; }

		[Inject]
		public PopupDismissedSignal popupDismissedSignal { get; set; }
#endregion

		public int ActivePopupCount
		{
			get { return activePopups.Count; }
		}
		
		public int PopupQueueCount
		{
			get { return popupQueue.Count; }
		}

		private void LoadPopupPrefabs()
		{
			infoPopupPrefab					= Resources.Load("InfoPopup") as GameObject;
			statefulInfoPopupPrefab			= Resources.Load("StatefulInfoPopup") as GameObject;
			gameStartPopupPrefab			= Resources.Load("GameStartPopup") as GameObject;
			userProfilePopupPrefab			= Resources.Load("UserProfilePopup") as GameObject;
			dailyBonusPopupPrefab			= Resources.Load("DailyBonusPopup") as GameObject;
			confirmPopupPrefab				= Resources.Load("ConfirmPopup") as GameObject;
			statefulConfirmPopupPrefab		= Resources.Load("StatefulConfirmPopup") as GameObject;
			challengePopupPrefab			= Resources.Load("ChallengePopup") as GameObject;
			gameEndPopupPrefab				= Resources.Load("GameEndPopup") as GameObject;
			winPopupPrefab					= Resources.Load("WinPopup") as GameObject;
			tutorialWarningPopupPrefab		= Resources.Load("TutorialWarningPopup") as GameObject;
			accountSelectionPopupPrefab		= Resources.Load("AccountSelectionPopup") as GameObject;
			platformLoginConfirmPopupPrefab	= Resources.Load("PlatformLoginConfirmPopup") as GameObject;

			buyLifeToContinueTournamentPopupPrefab	= Resources.Load("BuyLifeToContinueTournamentPopup") as GameObject;
			buyLifeTournamentPopupPrefab			= Resources.Load("BuyLifeTournamentPopup") as GameObject;
			confirmTournamentPopupPrefab			= Resources.Load("ConfirmTournamentPopup") as GameObject;
			inviteFriendsTournamentPopupPrefab		= Resources.Load("InviteFriendsTournamentPopup") as GameObject;
			winTournamentPopupPrefab				= Resources.Load("WinTournamentPopup") as GameObject;

			userAgreementPopupPrefab		= Resources.Load("UserAgreementPopup") as GameObject;

			privateTableChallengePopupPrefab	= Resources.Load("PrivateTableChallengePopup") as GameObject;

			chestPopupPrefab	= Resources.Load("ChestPopup") as GameObject;

			adInsistPopupPrefab = Resources.Load("AdInsistPopup") as GameObject;

			raLobbyButtonPopupPrefab	= Resources.Load("RALobbyButtonPopup") as GameObject;

			rewardedAdPopupPrefab	= Resources.Load("RewardedAdPopup") as GameObject;
			
			rewardedAdTournamentPopupPrefab	= Resources.Load("RewardedAdTournamentPopup") as GameObject;
			
			rewardedAdClosedPopupPrefab		= Resources.Load("RewardedAdClosedPopup") as GameObject;
			
			chestsFullWarningPopupPrefab		= Resources.Load("ChestsFullWarningPopup") as GameObject;

			giftRemovePopupPrefab				= Resources.Load("GiftRemovePopup") as GameObject;

			// Uses the generic overload, which returns the asset already typed as GameObject; the
			// other lines cast the result with `as`.
			winStreakRecoverPopupPrefab			= Resources.Load<GameObject>("WinStreakRecoverPopup");
		}

		public void ShowPopup(IPopup popup)
		{
			// A ShowImmediately popup skips the queue and becomes active even while other popups
			// are already on screen.
			if (popup.Priority == PopupPriorty.ShowImmediately)
			{
				PresentPopup(popup);
			}
			else
			{
				lock (queueLock)
				{
					// Example: with queue [A normal] and no popup active, adding High B gives [B,
					// A], and CheckQueue then presents B.
					if (popup.Priority == PopupPriorty.High)
					{
						// High priority popups will be placed in the front
						// of the queue but after shownImmediately priority.
						popupQueue.AddFirst(popup); 
					}
					else
					{
						popupQueue.AddLast(popup);
					}
				}

				// CheckQueue presents the head only when nothing is active, so a newly queued
				// popup waits behind any popup already showing.
				CheckQueue();
			}
		}

		/// <summary>
		/// Same scan as GetActivePopup&lt;GameStartPopup&gt;; active entries whose GameObject is
		/// null are skipped.
		/// </summary>
		public GameStartPopup GetActiveGameStartPopup()
		{
			if (activePopups == null)
				return null;

			for (int i = 0; i < activePopups.Count; i++)
			{
				var popupGameObject = activePopups[i].GameObject;
				if (popupGameObject != null)
				{
					var popup = popupGameObject.GetComponent<GameStartPopup>();
					if (popup != null)
					{
						return popup;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Scans in activation order and returns the oldest active popup carrying a component of
		/// type T, or default(T) when none matches.
		/// </summary>
		public T GetActivePopup<T>()
		{
			if (activePopups == null)
				return default(T);

			for (int i = 0; i < activePopups.Count; i++)
			{
				var popupGameObject = activePopups[i].GameObject;
				if (popupGameObject != null)
				{
					var popup = popupGameObject.GetComponent<T>();
					if (popup != null)
					{
						return popup;
					}
				}
			}

			return default(T);
		}

		public void FillMaintenanceInfoPopup(InfoPopup popup)
		{
			// Setting ShowImmediately means a later ShowPopup presents this popup at once, ahead
			// of anything queued.
			popup.Priority = PopupPriorty.ShowImmediately;
			popup.headerText.text = "SORRY!";
			popup.infoText.text = "Gin Rummy Plus has been taken offline for scheduled maintenance. We apologize for any inconvenience this may cause. We hope to be back up and running very soon.";
			popup.SetButtonText("OK");
		}

		public void FillBillingNotAvailablePopup(InfoPopup infoPopup)
		{
			infoPopup.headerText.text = "Your device does not support in-app purchases.";
			// Android gets only the general text; other platforms get an extra settings path, with
			// a rich-text size tag shrinking it to 80%.
			infoPopup.infoText.text = BuildInfo.isAndroid() ? "Please, Make sure that your device is set to allow in-app purchases or that your credit card on file is still valid." : "<size=80%>Please, Make sure that your device is set to allow in-app purchases or that your credit card on file is still valid. Go to Settings - General - Restrictions and check that In-App Purchases is set to ON.";
			infoPopup.SetButtonText("OK");
		}

		public void DismissPopup(IPopup popup)
		{
			bool result = false;
			bool wasActive = false;

			// A popup can be active or not be initialized yet (in the queue).
			// In case of not being initialized it will be trying to
			// deactivate right after it's activated and removed from the queue.
			lock (queueLock)
			{
				// Active is checked first, so a popup found in both lists is taken only from
				// activePopups on this call.
				result = activePopups.Remove(popup);
				wasActive = result;
				if (!result)
					result = popupQueue.Remove(popup);
			}

			if (result)
			{
				// A queued modal popup never showed the background, so the background is hidden
				// only when the popup was actually active.
				if (popup.IsModal && wasActive)
				{
					transparentBackgroundController.HideWithAnimation(0.1f);
				}

				logger.I(popup.Name + " deactivated");

				if (backButtonManager != null)
				{
					backButtonManager.Unregister(popup);
				}

				popup.Deactivate();

				// The signal carries the runtime type of the Popup component, for example a
				// subclass type rather than Popup.
				var popupComponent = popup.GameObject.GetComponent<Popup>();
				if (popupComponent != null)
				{
					popupDismissedSignal.Dispatch(popupComponent.GetType());
				}

				// The queue is not advanced here; the next queued popup appears only through
				// PopupDismissed or a later ShowPopup.
				if (activePopups.Count == 0 && popupQueue.Count == 0)
				{
					allPopupsClosedSignal.Dispatch();
				}
			}
		}

		/// <summary>
		/// Finds the pool that matches the concrete type and hands the instance back; `returned`
		/// reports whether the pool accepted it.
		/// </summary>
		public void PopupDismissed(IPopup popup)
		{
			var returned = false;

			if (popup is InfoPopup && infoPopupPool != null)
			{
				infoPopupPool.ReturnInstance((InfoPopup)popup, out returned);
			}
			else if (popup is GameStartPopup && gameStartPopupPool != null)
			{
				gameStartPopupPool.ReturnInstance((GameStartPopup)popup, out returned);
			}
			else if (popup is GameEndPopup && gameEndPopupPool != null)
			{
				gameEndPopupPool.ReturnInstance((GameEndPopup)popup, out returned);
			}
			else if (popup is ChallengePopup && challengePopupPool != null)
			{
				challengePopupPool.ReturnInstance((ChallengePopup)popup, out returned);
			}
			else if (popup is UserProfilePopup && userProfilePopupPool != null)
			{
				userProfilePopupPool.ReturnInstance((UserProfilePopup)popup, out returned);
			}
			else if (popup is ConfirmPopup && confirmPopupPool != null)
			{
				confirmPopupPool.ReturnInstance((ConfirmPopup)popup, out returned);
			}
			else if (popup is WinPopup && winPopupPool != null)
			{
				winPopupPool.ReturnInstance((WinPopup)popup, out returned);
			}
			else if (popup is AccountSelectionPopup && accountSelectionPopupPool != null)
			{
				accountSelectionPopupPool.ReturnInstance((AccountSelectionPopup)popup, out returned);
			}
			else if (popup is BuyLifeToContinueTournamentPopup && buyLifeToContinueTournamentPopupPool != null)
			{
				buyLifeToContinueTournamentPopupPool.ReturnInstance((BuyLifeToContinueTournamentPopup)popup, out returned);
			}
			else if (popup is BuyLifeTournamentPopup && buyLifeTournamentPopupPool != null)
			{
				buyLifeTournamentPopupPool.ReturnInstance((BuyLifeTournamentPopup)popup, out returned);
			}
			else if (popup is ConfirmTournamentPopup && confirmTournamentPopupPool != null)
			{
				confirmTournamentPopupPool.ReturnInstance((ConfirmTournamentPopup)popup, out returned);
			}
			else if (popup is InviteFriendsTournamentPopup && inviteFriendsTournamentPopupPool != null)
			{
				inviteFriendsTournamentPopupPool.ReturnInstance((InviteFriendsTournamentPopup)popup, out returned);
			}
			else if (popup is WinTournamentPopup && winTournamentPopupPool != null)
			{
				winTournamentPopupPool.ReturnInstance((WinTournamentPopup)popup, out returned);
			}
			else if (popup is PrivateTableChallengePopup && privateTableChallengePopupPool != null)
			{
				privateTableChallengePopupPool.ReturnInstance((PrivateTableChallengePopup)popup, out returned);
			}
			else if (popup is ChestPopup && chestPopupPool != null)
			{
				chestPopupPool.ReturnInstance((ChestPopup)popup, out returned);
			}
			else if (popup is AdInsistPopup && adInsistPopupPool != null)
			{
				adInsistPopupPool.ReturnInstance((AdInsistPopup)popup, out returned);
			}
			else if (popup is RALobbyButtonPopup && raLobbyButtonPopupPool != null)
			{
				raLobbyButtonPopupPool.ReturnInstance((RALobbyButtonPopup)popup, out returned);
			}
			else if (popup is ChestsFullWarningPopup && chestsFullWarningPopupPool != null)
			{
				chestsFullWarningPopupPool.ReturnInstance((ChestsFullWarningPopup)popup, out returned);
			}
			else if (popup is WinStreakRecoverPopup && winStreakRecoverPopupPool != null)
			{
				winStreakRecoverPopupPool.ReturnInstance((WinStreakRecoverPopup)popup, out returned);
			}

			// Popups from non-pooled getters match no branch, or match a branch whose pool is
			// still null, so `returned` stays false and the GameObject is destroyed.
			if (!returned)
			{
				GameObject.Destroy(popup.GameObject);
			}


			// Runs after the instance is recycled or destroyed, so the next queued popup is
			// presented only once the previous one is fully gone.
			CheckQueue();
		}

		public void CloseAllPopups()
		{
			// Queued popups are cleared first, so dismissing the active ones below cannot bring a
			// queued popup forward through a later CheckQueue.
			while (popupQueue.Count > 0)
			{
				var queuedPopup = popupQueue.First.Value;
				DismissPopup(queuedPopup);
				// If DismissPopup took the head out of activePopups instead (a popup held in both
				// lists), the queue would not shrink; removing the head here keeps the loop
				// finite.
				if (popupQueue.Count > 0 && popupQueue.First.Value == queuedPopup)
					popupQueue.RemoveFirst();
			}

			int count = ActivePopupCount;
			if (count > 0)
			{
				// Close all normal popups as well
				for (int i = count - 1; i >= 0; i--) 
				{
					DismissPopup(activePopups[i]);
				}
				// Resets the list even if some DismissPopup call left an entry behind.
				activePopups.Clear();
			}
		}

		private void CheckQueue()
		{
			if (activePopups.Count == 0 && popupQueue.Count > 0)
			{
				// Only the head is passed on; PresentPopup itself takes it out of the queue, so
				// CheckQueue must not remove it first.
				PresentPopup(popupQueue.First.Value);
			}
		}

		private void PresentPopup(IPopup popup)
		{
			// ShowImmediately popups never entered the queue, so only queued priorities need
			// removing.
			if (popup.Priority != PopupPriorty.ShowImmediately)
			{
				lock (queueLock)
				{
					popupQueue.Remove(popup);
				}
			}

			lock (queueLock)
			{
				activePopups.Add(popup);
			}

			if (popup.IsModal)
			{
				// The background fades in over 0.2 here but fades out over 0.1 in DismissPopup.
				transparentBackgroundController.DisplayWithAnimation(0.2f);
			}

			logger.I(popup.Name + " activated");

			if (backButtonManager != null)
			{
				backButtonManager.Register(popup);
			}

			// The popup is registered with the back button manager before Activate, so a back
			// press can reach it while it activates.
			popup.Activate();

			var popupComponent = popup.GameObject.GetComponent<Popup>();
			if (popupComponent != null)
			{
				// Listeners receive the concrete component type, matching the type that
				// DismissPopup later dispatches.
				popupDisplayedSignal.Dispatch(popupComponent.GetType());
			}
		}
		
		public bool HandleBackButtonPress()
		{
			// False tells the caller that no popup took the press.
			if (ActivePopupCount == 0)
				return false;
			
			// Only the most recently activated popup gets the back press. A true result tells the caller that
			// a popup consumed it.
			activePopups[activePopups.Count - 1].HandleBackButton();
			
			return true;
		}
		
		/// <summary>
		/// Creates a new instance every call; SetParent with false keeps the prefab's local layout
		/// under the canvas instead of its world position. Returns null if the prefab lacks a
		/// component of type T.
		/// </summary>
		private T GetPopup<T>(GameObject prefab)
		{
			var popupGameObject = GameObject.Instantiate(prefab);
			popupGameObject.transform.SetParent(popupCanvas.transform, false);
			T popup = popupGameObject.GetComponent<T>();
			return popup;
		}
		
		public InfoPopup GetInfoPopup()
		{
			// The pool is built on first request, and its lambda creates instances through
			// GetPopup from the prefab loaded in the constructor.
			if (infoPopupPool == null)
			{
				infoPopupPool = new Pool<InfoPopup>(2, () => {
					return GetPopup<InfoPopup>(infoPopupPrefab);
				}, true);
			}

			return infoPopupPool.GetInstance();
		}

		public GameStartPopup GetGameStartPopup()
		{
			if (gameStartPopupPool == null)
			{
				gameStartPopupPool = new Pool<GameStartPopup>(1, () => {
					return GetPopup<GameStartPopup>(gameStartPopupPrefab);
				}, true);
			}

			return gameStartPopupPool.GetInstance();
		}

		public GameEndPopup GetGameEndPopup()
		{
			if (gameEndPopupPool == null)
			{
				gameEndPopupPool = new Pool<GameEndPopup>(1, () => {
					return GetPopup<GameEndPopup>(gameEndPopupPrefab);
				}, true);
			}

			return gameEndPopupPool.GetInstance();
		}

		public ChallengePopup GetChallengePopup()
		{
			if (challengePopupPool == null)
			{
				challengePopupPool = new Pool<ChallengePopup>(1, () => {
					return GetPopup<ChallengePopup>(challengePopupPrefab);
				}, true);
			}

			return challengePopupPool.GetInstance();
		}
		
		public UserProfilePopup GetUserProfilePopup()
		{
			if (userProfilePopupPool == null)
			{
				userProfilePopupPool = new Pool<UserProfilePopup>(1, () => {
					return GetPopup<UserProfilePopup>(userProfilePopupPrefab);
				}, true);
			}

			return userProfilePopupPool.GetInstance();
		}
		
		public ConfirmPopup GetConfirmPopup()
		{
			if (confirmPopupPool == null)
			{
				confirmPopupPool = new Pool<ConfirmPopup>(1, () => {
					return GetPopup<ConfirmPopup>(confirmPopupPrefab);
				}, true);
			}

			return confirmPopupPool.GetInstance();
		}
		
		public StatefulConfirmPopup GetStatefulConfirmPopup()
		{
			if (statefulConfirmPopupPool == null)
			{
				statefulConfirmPopupPool = new Pool<StatefulConfirmPopup>(1, () => {
					return GetPopup<StatefulConfirmPopup>(statefulConfirmPopupPrefab);
				}, true);
			}

			return statefulConfirmPopupPool.GetInstance();
		}

		public PrivateTableChallengePopup GetPrivateTableChallengePopup()
		{
			if (privateTableChallengePopupPool == null)
			{
				privateTableChallengePopupPool = new Pool<PrivateTableChallengePopup>(1, () => {
					return GetPopup<PrivateTableChallengePopup>(privateTableChallengePopupPrefab);
				}, true);
			}

			return privateTableChallengePopupPool.GetInstance();
		}

		public StatefulInfoPopup GetStatefulInfoPopup(string stateKey)
		{
			// Returns null when ShouldShow rejects the key, so callers must check the result
			// before showing it.
			if (!StatefulInfoPopup.ShouldShow(stateKey))
			{
				logger.I("Info popup will not be shown since the user has confirmed state (" + stateKey + ") before.");
				return null;
			}

			if (statefulInfoPopupPool == null)
			{
				statefulInfoPopupPool = new Pool<StatefulInfoPopup>(1, () => {
					return GetPopup<StatefulInfoPopup>(statefulInfoPopupPrefab);
				}, true);
			}

			var statefulInfoPopup = statefulInfoPopupPool.GetInstance();
			// The key is set after GetInstance, so an instance the pool hands out again gets the
			// current key.
			statefulInfoPopup.SetStateKey(stateKey);
			return statefulInfoPopup;
		}

		public PlatformLoginConfirmPopup GetPlatformLoginConfirmPopup()
		{
			// Not pooled: each call makes a new instance, which PopupDismissed destroys.
			PlatformLoginConfirmPopup platformLoginConfirmPopup = GetPopup<PlatformLoginConfirmPopup>(platformLoginConfirmPopupPrefab);
			return platformLoginConfirmPopup;
		}

		public WinPopup GetWinPopup(WinPopup.WinPopupData popupData) {
			if (winPopupPool == null) {
				winPopupPool = new Pool<WinPopup>(1,
					() => {
						return GetPopup<WinPopup>(winPopupPrefab);
					}, true);
			}
			
			WinPopup winPopup = winPopupPool.GetInstance();
			winPopup.Initialize(popupData);
			// Assigned on every call, so a reused instance also holds this manager's injected
			// signal.
			winPopup.leaveTableRequestSignal = leaveTableRequestSignal;
			return winPopup;
		}
		
		public DailyBonusPopup GetDailyBonusPopup()
		{
			return GetPopup<DailyBonusPopup>(dailyBonusPopupPrefab);
		}
		
		public WinStreakPopup GetWinStreakPopup(ProfileView profileView)
		{
			// This prefab is loaded on each call rather than in LoadPopupPrefabs, and each call
			// instantiates a new popup.
			GameObject winStreakPopupPrefab	= Resources.Load("WinStreakPopup") as GameObject;
			WinStreakPopup winStreakPopup = GetPopup<WinStreakPopup>(winStreakPopupPrefab);
			winStreakPopup.Initialize(profileView);
			return winStreakPopup;
		}
		
		public LevelUpPopup GetLevelUpPopup()
		{
			// Loaded from Resources on each call; the instance is not pooled and is destroyed when
			// dismissed.
			GameObject levelUpPopupPrefab			= Resources.Load("LevelUpPopup") as GameObject;
			LevelUpPopup levelUpPopup = GetPopup<LevelUpPopup>(levelUpPopupPrefab);
			return levelUpPopup;
		}
		
		public WelcomePopup GetWelcomePopup()
		{
			GameObject welcomePopupPrefab			= Resources.Load("WelcomePopup") as GameObject;
			return GetPopup<WelcomePopup>(welcomePopupPrefab);
		}

		public TutorialWarningPopup GetTutorialWarningPopup(TutorialWarningPopup.State state)
		{
			// Not pooled; state is applied right after instantiation, before the popup is shown.
			TutorialWarningPopup tutorialWarningPopup = GetPopup<TutorialWarningPopup>(tutorialWarningPopupPrefab);
			tutorialWarningPopup.Initialize(state);
			return tutorialWarningPopup;
		}

		public AccountSelectionPopup GetAccountSelectionPopup()
		{
			if (accountSelectionPopupPool == null)
			{
				accountSelectionPopupPool = new Pool<AccountSelectionPopup>(2, () => {
					return GetPopup<AccountSelectionPopup>(accountSelectionPopupPrefab);
				}, true);
			}
			
			return accountSelectionPopupPool.GetInstance();
		}

		public BuyLifeToContinueTournamentPopup GetBuyLifeToContinueTournamentPopup()
		{
			if (buyLifeToContinueTournamentPopupPool == null)
			{
				buyLifeToContinueTournamentPopupPool = new Pool<BuyLifeToContinueTournamentPopup>(1, () => {
					return GetPopup<BuyLifeToContinueTournamentPopup>(buyLifeToContinueTournamentPopupPrefab);
				}, true);
			}

			return buyLifeToContinueTournamentPopupPool.GetInstance();
		}

		public BuyLifeTournamentPopup GetBuyLifeTournamentPopup()
		{
			if (buyLifeTournamentPopupPool == null)
			{
				buyLifeTournamentPopupPool = new Pool<BuyLifeTournamentPopup>(1, () => {
					return GetPopup<BuyLifeTournamentPopup>(buyLifeTournamentPopupPrefab);
				}, true);
			}

			return buyLifeTournamentPopupPool.GetInstance();
		}

		public ConfirmTournamentPopup GetConfirmTournamentPopup()
		{
			if (confirmTournamentPopupPool == null)
			{
				confirmTournamentPopupPool = new Pool<ConfirmTournamentPopup>(1, () => {
					return GetPopup<ConfirmTournamentPopup>(confirmTournamentPopupPrefab);
				}, true);
			}

			return confirmTournamentPopupPool.GetInstance();
		}

		public InviteFriendsTournamentPopup GetInviteFriendsTournamentPopup()
		{
			if (inviteFriendsTournamentPopupPool == null)
			{
				inviteFriendsTournamentPopupPool = new Pool<InviteFriendsTournamentPopup>(1, () => {
					return GetPopup<InviteFriendsTournamentPopup>(inviteFriendsTournamentPopupPrefab);
				}, true);
			}

			return inviteFriendsTournamentPopupPool.GetInstance();
		}

		public WinTournamentPopup GetWinTournamentPopup(bool isOpponentLeft, float timeout)
		{
			if (winTournamentPopupPool == null)
			{
				winTournamentPopupPool = new Pool<WinTournamentPopup>(1, () => {
					return GetPopup<WinTournamentPopup>(winTournamentPopupPrefab);
				}, true);
			}

			WinTournamentPopup winTournamentPopup = winTournamentPopupPool.GetInstance();
			// Initialize runs on every GetInstance, so a reused instance takes the new timeout and
			// opponent-left flag.
			winTournamentPopup.Initialize(isOpponentLeft, timeout);
			return winTournamentPopup;
		}

		public ChestPopup GetChestPopup(UserChest chestData)
		{
			if (chestPopupPool == null)
			{
				chestPopupPool = new Pool<ChestPopup>(1, () => {
					return GetPopup<ChestPopup>(chestPopupPrefab);
				}, true);
			}

			var chestPopup = chestPopupPool.GetInstance();
			// Chest data is applied on every call, replacing whatever a reused instance held
			// before.
			chestPopup.SetData(chestData);
			return chestPopup;
		}

		public UserAgreementPopup GetUserAgreementPopup()
		{
			return GetPopup<UserAgreementPopup>(userAgreementPopupPrefab);
		}

		public AdInsistPopup GetAdInsistPopup()
		{
			// adInsistPopupPool is never assigned in this class, so the matching branch in
			// PopupDismissed is skipped and these instances are destroyed.
			return GetPopup<AdInsistPopup>(adInsistPopupPrefab);
		}

		public RALobbyButtonPopup GetRALobbyButtonPopup()
		{
			if (raLobbyButtonPopupPool == null)
			{
				raLobbyButtonPopupPool = new Pool<RALobbyButtonPopup>(1, () => {
					return GetPopup<RALobbyButtonPopup>(raLobbyButtonPopupPrefab);
				}, true);
			}

			var raLobbyButtonPopup = raLobbyButtonPopupPool.GetInstance();
			return raLobbyButtonPopup;
		}

		public RewardedAdPopup GetRewardedAdPopup()
		{
			// The three rewarded-ad getters each create a new instance, and PopupDismissed
			// destroys each one because no pool branch matches these types.
			return GetPopup<RewardedAdPopup>(rewardedAdPopupPrefab);
		}
		
		public RewardedAdTournamentPopup GetRewardedAdTournamentPopup()
		{
			return GetPopup<RewardedAdTournamentPopup>(rewardedAdTournamentPopupPrefab);
		}
		
		public RewardedAdClosedPopup GetRewardedAdClosedPopup()
		{
			return GetPopup<RewardedAdClosedPopup>(rewardedAdClosedPopupPrefab);
		}
		
		public ChestsFullWarningPopup GetChestsFullWarningPopup()
		{
			if (chestsFullWarningPopupPool == null)
			{
				chestsFullWarningPopupPool = new Pool<ChestsFullWarningPopup>(1, () => {
					return GetPopup<ChestsFullWarningPopup>(chestsFullWarningPopupPrefab);
				}, true);
			}

			var chestsFullWarningPopup = chestsFullWarningPopupPool.GetInstance();

			return chestsFullWarningPopup; 
		}
		
		public GiftRemovePopup GetGiftRemovePopup()
		{
			if (giftRemovePopupPool == null)
			{
				giftRemovePopupPool = new Pool<GiftRemovePopup>(1, () => {
					return GetPopup<GiftRemovePopup>(giftRemovePopupPrefab);
				}, true);
			}

			return giftRemovePopupPool.GetInstance();
		}

		public WinStreakRecoverPopup GetWinStreakRecoverPopup()
		{
			if (winStreakRecoverPopupPool == null)
			{
				// The prefab here comes from Resources.Load<GameObject>, so a missing resource
				// leaves it null, as with the `as` casts.
				winStreakRecoverPopupPool = new Pool<WinStreakRecoverPopup>(1, () => {
					return GetPopup<WinStreakRecoverPopup>(winStreakRecoverPopupPrefab);
				}, true);
			}
			return winStreakRecoverPopupPool.GetInstance();
		}
	}
}
