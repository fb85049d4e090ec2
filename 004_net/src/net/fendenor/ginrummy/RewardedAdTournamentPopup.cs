/*
 * Offers a tournament life in exchange for watching a rewarded ad, and sends analytics for each
 * step. Pressing watch either shows the "tournament" placement ad, or shows a no-video
 * notification and closes. The ad signals lead to one of two results. On completion, the code
 * sends a continue request with watchedAds set and resumes the parent buy-life popup. On a close
 * or cancel, HandleClosing either reopens the tournament confirmation for the parent popup or,
 * with no parent, ends the buy-life flow and dispatches the will-not-continue signal. parentPopup
 * is optional and selects which of these paths runs.
 */
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.ginrummy.commands;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.tournament;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Wellezo.Dravalin.Services.Track;

namespace net.fendenor.ginrummy
{
	public class RewardedAdTournamentPopup : Popup
	{
		[SerializeField]
		private Button watchButton = null;

		[SerializeField]
		private Button cancelButton = null;

		[SerializeField]
		private RewardedAdWatchButton rewardedAdWatchButton = null;

		[HideInInspector]
		public BuyLifeTournamentPopup parentPopup;

		[Inject]
		public UserModel userModel
		{
			get;
			set;
		}

		[Inject]
		public RewardedAdManager rewardedAdManager
		{
			get;
			set;
		}

		[Inject]
		public RewardedAdCompletedSignal rewardedAdCompletedSignal
		{
			get;
			set;
		}

		[Inject]
		public RewardedAdClosedSignal rewardedAdClosedSignal
		{
			get;
			set;
		}

		[Inject]
		public TournamentBuyLivesWaitForAnimationSignal tournamentBuyLivesWaitForAnimationSignal
		{
			get;
			set;
		}

		[Inject]
		public net.fendenor.gaminglib.network.INetworkService networkService
		{
			get;
			set;
		}

		[Inject]
		public INotificationManager notificationManager
		{
			get;
			set;
		}

		[Inject]
		public TournamentWillNotContinueSignal tournamentWillNotContinueSignal
		{
			get;
			set;
		}

		[Inject]
		public TournamentAnalytics TournamentAnalytics
		{
			get;
			set;
		}

		[Inject]
		public IZTrackManager zTrackManager
		{
			get;
			set;
		}

		[Inject]
		public ZTrackHelper zTrackHelper
		{
			get;
			set;
		}

		[Inject]
		public TournamentModel tournamentModel
		{
			get;
			set;
		}

		protected override void Awake()
		{
			base.Awake();
			// Both buttons start at zero scale so they stay invisible until ActivateAnimation
			// opens them.
			cancelButton.transform.localScale = Vector3.zero;
			watchButton.transform.localScale = Vector3.zero;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The listeners are only added in WatchButtonPressed when an ad is shown; they are
			// removed here.
			rewardedAdCompletedSignal.RemoveListener(OnRewardedAdComplete);
			rewardedAdClosedSignal.RemoveListener(OnRewardedAdClose);
		}

		protected override IEnumerator ActivateAnimation()
		{
			// The base animation runs concurrently; the cancel button and then the watch button
			// open one after the other before the "see" event is sent.
			StartCoroutine(base.ActivateAnimation());
			yield return StartCoroutine(OpeningAnimation(cancelButton.gameObject, componentOpeningTime, componentDelayTime, 1f));
			yield return StartCoroutine(OpeningAnimation(watchButton.gameObject, componentOpeningTime, 0f, 1f));
			rewardedAdWatchButton.StartHeartbeat();
			rewardedAdWatchButton.SetInfo("GET LIFE");
			SendAdPerformanceEvent("see");
		}

		protected override IEnumerator DeactivateAnimation()
		{
			rewardedAdWatchButton.StopHeartbeat();
			yield return StartCoroutine(ClosingAnimation(watchButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(ClosingAnimation(cancelButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(base.DeactivateAnimation());
		}

		public void WatchButtonPressed()
		{
			// A fresh GUID is made for each press and passed to every monetization event and to
			// the show request, so they can be matched up.
			string text = Guid.NewGuid().ToString();
			SendAdMonetizationEvent("click", text);
			SendAdPerformanceEvent("click");
			// The listeners are registered only when an ad is actually going to be shown; the
			// not-loaded branch closes right away instead.
			if (rewardedAdManager.IsLoaded("tournament"))
			{
				SendAdMonetizationEvent("ad_loaded", text);
				rewardedAdCompletedSignal.AddListener(OnRewardedAdComplete);
				rewardedAdClosedSignal.AddListener(OnRewardedAdClose);
				RewardedAdManager.ShowRequest request = new RewardedAdManager.ShowRequest
				{
					placement = "tournament",
					reward = 1L,
					adId = text,
					adType = "rewarded"
				};
				TournamentAnalytics.SendLivesPurchaseButtonEvent(1L, "rewarded", 1);
				rewardedAdManager.ShowAd(request);
			}
			else
			{
				SendAdMonetizationEvent("ad_not_loaded", text);
				TournamentAnalytics.SendLivesPurchaseNotSuccessEvent("ad_not_loaded");
				notificationManager.ShowNotification("Sorry... There are no videos available at the moment.\nPlease try again later...", Notification.defaultTimeout, Notification.NotificationId.NoRewardedAd);
				HandleClosing();
			}
		}

		public void CancelButtonPressed()
		{
			TournamentAnalytics.SendLivesPurchaseNotSuccessEvent("user_closed");
			HandleClosing();
		}

		public override void HandleBackButton()
		{
			CancelButtonPressed();
		}

		/// <summary>
		/// With a parent popup, the tournament confirmation is shown at once on top of it; with no
		/// parent, the pending buy-heart data is cleared and the tournament is signalled not to
		/// continue. Both paths then dismiss this popup.
		/// </summary>
		private void HandleClosing()
		{
			if (parentPopup != null)
			{
				ConfirmTournamentPopup confirmTournamentPopup = popupManager.GetConfirmTournamentPopup();
				confirmTournamentPopup.parentPopup = parentPopup;
				confirmTournamentPopup.Priority = PopupPriorty.ShowImmediately;
				confirmTournamentPopup.Present();
			}
			else
			{
				TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = null;
				tournamentWillNotContinueSignal.Dispatch();
			}
			Dismiss();
		}

		/// <summary>
		/// The monetization taxonomy puts the state second and the placement third; the performance
		/// event below uses a different argument order.
		/// </summary>
		private void SendAdMonetizationEvent(string state, string adId)
		{
			Taxonomy taxonomy = new Taxonomy("rewarded", state, "tournament", "unity_ads", zTrackHelper.GetUserChipGemLevel());
			zTrackManager.SendAdMonetizationEvent(1, taxonomy, adId);
		}

		private void SendAdPerformanceEvent(string state)
		{
			string adReward = zTrackHelper.GetAdReward(1L, "life");
			// The step is sent one-based: a CurrentStep of 0 is reported as "1".
			Taxonomy taxonomy = new Taxonomy("rewarded", "tournament", (tournamentModel.CurrentStep + 1).ToString(), state, zTrackHelper.GetUserChipGemLevel());
			zTrackManager.SendAdPerformanceEvent(taxonomy, adReward);
		}

		/// <summary>
		/// Completion dispatches the wait-for-animation signal, asks the server to continue with
		/// one life marked as ad-watched, and clears the pending buy-heart data. The parent popup,
		/// if any, is then resumed and dismissed without ending the tournament.
		/// </summary>
		private void OnRewardedAdComplete(string trigger)
		{
			tournamentBuyLivesWaitForAnimationSignal.Dispatch();
			TournamentContinueRequest request = new TournamentContinueRequest(1)
			{
				watchedAds = true
			};
			networkService.Send(request);
			TournamentBuyLivesOnGoingCommand.OnGoingProcessToBuyHeartData = null;
			if (parentPopup != null)
			{
				parentPopup.ResumeCountdown();
				parentPopup.DismissWithoutEndingTournament();
			}
			Dismiss();
		}

		/// <summary>
		/// A close reported without completion follows the same path as cancelling.
		/// </summary>
		private void OnRewardedAdClose(string trigger)
		{
			HandleClosing();
		}
	}
}
