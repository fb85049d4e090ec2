/*
 * Lists the steps of a rewarded-video ladder as reward cells, each marked claimed, current or
 * queued, using the step data passed to SetPopup. If the current step is still cooling down, a
 * wait button counts down and then swaps itself for the watch and cancel buttons. Watching shows
 * an ad when one is loaded and a notification otherwise, sends tracking events keyed to one ad id,
 * and closes the popup. Awake shrinks the buttons to zero, and the open and close animations grow
 * or shrink only those that are active.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.gaminglib.util;
using TMPro;
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy
{
	public class RALobbyButtonPopup : Popup
	{	
		[SerializeField]
		private RewardCell[] rewardCells;
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private Button watchButton;
		[SerializeField]
		private Button waitButton;
		[SerializeField]
		private Sprite gem1;
		[SerializeField]
		private Sprite gem2;
		[SerializeField]
		private Countdown eventCountdown;
		[SerializeField]
		private Countdown waitButtonCountdown;
		[SerializeField]
		private TextMeshProUGUI infoText;
		[SerializeField]
		private RewardedAdWatchButton rewardedAdWatchButton;

		/// <summary>
		/// These three fields are filled by SetPopup from the cell matching current_step. They feed
		/// the ad request and tracking, and keep their previous values if no cell matches.
		/// </summary>
		private long currentReward;
		private int currentStep;
		private bool isCurrentRewardGem;

		[Inject]
		public RewardedAdManager rewardedAdManager {	get; set; }
		[Inject]
		public INotificationManager notificationManager { get; set; }
		[Inject]
		public UserModel userModel { get; set; }
		[Inject] 
		public IZTrackManager zTrackManager { get; set; }
		[Inject] 
		public Wellezo.GinRummyPlus.Analytics.ZTrackHelper zTrackHelper { get; set; }

		[System.Serializable]
		public class RewardCell
		{
			public GameObject activeBackground;
			public GameObject checkmark;
			public GameObject balloon;
			public GameObject balloonHeader;
			public Countdown balloonCountdown;
			public TextMeshProUGUI amountText;
			public Image rewardIcon;
			public Image backgroundImage;
			
			/// <summary>
			/// Gray tints used to dim queued rewards.
			/// </summary>
			private readonly Color grayBackground = new Color(0.45f, 0.45f, 0.45f);
			private readonly Color grayIcon = new Color(0.54f, 0.54f, 0.54f);

			public void SetClaimed(VideoAdLobbyButton.Reward reward)
			{
				backgroundImage.gameObject.SetActive(false);
				activeBackground.SetActive(true);
				checkmark.SetActive(true);
				balloon.SetActive(false);
				balloonHeader.SetActive(false);
				balloonCountdown.gameObject.SetActive(false);
				rewardIcon.gameObject.SetActive(false);
				amountText.text = TextUtil.GetFormattedChipString(reward.amount, ",", false, true, true);
			}

			/// <summary>
			/// When remainingTime is zero or less, the balloon is hidden. Otherwise it counts down
			/// whole seconds (12.8 becomes 12) and hides itself when done.
			/// </summary>
			public void SetCurrent(VideoAdLobbyButton.Reward reward, Sprite gemSprite, double remainingTime)
			{
				backgroundImage.gameObject.SetActive(true);
				activeBackground.SetActive(false);
				checkmark.SetActive(false);
				rewardIcon.gameObject.SetActive(true);
				backgroundImage.color = Color.white;
				rewardIcon.color = Color.white;
				amountText.text = TextUtil.GetFormattedChipString(reward.amount, ",", false, true, true);

				if(reward.IsGem)
				{
					rewardIcon.sprite = gemSprite;
				}

				if (remainingTime <= 0)
				{
					balloon.SetActive(false);
					balloonHeader.SetActive(false);
					balloonCountdown.gameObject.SetActive(false);
					return;
				}

				balloon.SetActive(true);
				balloonHeader.SetActive(true);
				balloonCountdown.gameObject.SetActive(true);

				Action countdownFinished = (Action)(() =>
				{
					balloon.SetActive(false);
					balloonHeader.SetActive(false);
					balloonCountdown.gameObject.SetActive(false);
				});

				balloonCountdown.SetRemainingTime ((float)(long)remainingTime);
				balloonCountdown.StartCountdown(countdownFinished, null, null);
			}

			public void SetQueued(VideoAdLobbyButton.Reward reward, Sprite gemSprite)
			{
				backgroundImage.gameObject.SetActive(true);
				activeBackground.SetActive(false);
				checkmark.SetActive(false);
				balloon.SetActive(false);
				balloonHeader.SetActive(false);
				balloonCountdown.gameObject.SetActive(false);
				rewardIcon.gameObject.SetActive(true);
				backgroundImage.color = grayBackground;
				rewardIcon.color = grayIcon;
				amountText.text = TextUtil.GetFormattedChipString(reward.amount, ",", false, true, true);

				if(reward.IsGem)
				{
					rewardIcon.sprite = gemSprite;
				}

			}
		}

		/// <summary>
		/// Zero scale keeps the buttons invisible until the opening animation grows them.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			cancelButton.transform.localScale = Vector3.zero;
			watchButton.transform.localScale = Vector3.zero;
			waitButton.transform.localScale = Vector3.zero;
		}

		/// <summary>
		/// Active buttons grow one after another; the watch button's heartbeat starts only after it
		/// has opened.
		/// </summary>
		protected override IEnumerator ActivateAnimation()
		{
			yield return StartCoroutine(base.ActivateAnimation());

			if(cancelButton.gameObject.activeSelf)
			{
				yield return StartCoroutine(OpeningAnimation(cancelButton.gameObject, componentOpeningTime, 0f, 1f));
			}

			if(watchButton.gameObject.activeSelf)
			{
				yield return StartCoroutine(OpeningAnimation(watchButton.gameObject, componentOpeningTime, 0f, 1f));
				rewardedAdWatchButton.StartHeartbeat();
			}

			if(waitButton.gameObject.activeSelf)
			{
				yield return StartCoroutine(OpeningAnimation(waitButton.gameObject, componentOpeningTime, 0f, 1f));
			}
		}

		/// <summary>
		/// The heartbeat stops first, then active buttons shrink in turn before the base closing
		/// runs.
		/// </summary>
		protected override IEnumerator DeactivateAnimation()
		{
			rewardedAdWatchButton.StopHeartbeat();

			if(watchButton.gameObject.activeSelf)
			{
				yield return StartCoroutine(ClosingAnimation(watchButton.gameObject, componentClosingTime, 0f, 1f));
			}

			if(cancelButton.gameObject.activeSelf)
			{
				yield return StartCoroutine(ClosingAnimation(cancelButton.gameObject, componentClosingTime, 0f, 1f));
			}

			if(waitButton.gameObject.activeSelf)
			{
				yield return StartCoroutine(ClosingAnimation(waitButton.gameObject, componentClosingTime, 0f, 1f));
			}

			yield return StartCoroutine(base.DeactivateAnimation());
		}

		public void WaitButtonPressed()
		{
			Dismiss ();
		}

		public void CancelButtonPressed()
		{
			Dismiss ();
		}

		/// <summary>
		/// One new id per press links the click event to the later ad_loaded or ad_not_loaded event
		/// and to the ad request.
		/// </summary>
		public void WatchButtonPressed()
		{
			string adId = Guid.NewGuid().ToString();
			SendAdMonetizationEvent("click", adId);
			SendAdPerformanceEvent();

			if (rewardedAdManager.IsLoaded("lobby"))
			{
				SendAdMonetizationEvent("ad_loaded", adId);
				RewardedAdManager.ShowRequest request = new RewardedAdManager.ShowRequest
				{
					serviceEndPoint = "lobby_button",
					placement = "lobby",
					reward = currentReward,
					adId = adId,
					adType = "rewarded"
				};
				rewardedAdManager.ShowAd(request);
			}else{
				SendAdMonetizationEvent("ad_not_loaded", adId);
				notificationManager.ShowNotification("Sorry... There are no videos available at the moment.\nPlease try again later...", Notification.defaultTimeout, Notification.NotificationId.NoRewardedAd);
			}

			// The popup closes whether or not an ad could be shown.
			Dismiss ();
		}

		/// <summary>
		/// Returns without changes when the data or its steps are null. Time since receiveTime is
		/// subtracted from the reset time: 3600 s received 100 s ago gives a 3500 s countdown.
		/// </summary>
		public void SetPopup(VideoAdLobbyButton rewardedAdData)
		{		
			if (rewardedAdData == null || rewardedAdData.steps == null)
			{
				return;
			}

			var timePassed = (DateTime.Now - rewardedAdData.receiveTime).TotalSeconds;
			var remainingSeconds = rewardedAdData.remaining_time_to_reset - timePassed;

			eventCountdown.SetRemainingTime((float)(long)remainingSeconds);
			eventCountdown.StartCountdown(null, "Ends in {0:00}:{1:00}:{2:00}", null);

			var cellCount = rewardCells.Length;
			var stepCount = rewardedAdData.steps.Length;

			for (var i = 0; i < cellCount; i++)
			{
				var rewardCell = rewardCells[i];

				// Cells beyond the last step repeat its reward; with 7 cells and 5 steps, cells 5
				// and 6 show step 4.
				var rewardIndex = i < stepCount ? i : stepCount-1;
				var reward = rewardedAdData.steps[rewardIndex].reward;

				// current_step counts from 1: with current_step 3, cells 0 and 1 are claimed, cell
				// 2 is current and the rest are queued.
				if (i+1 < rewardedAdData.current_step)
				{
					rewardCell.SetClaimed(reward);
				}
				else if (i+1 == rewardedAdData.current_step)
				{
					currentReward = reward.amount;
					isCurrentRewardGem = reward.IsGem;
					currentStep = rewardedAdData.current_step;

					// The last cell gets gem2, every other cell gem1.
					var sprite = i == cellCount-1 ? gem2 : gem1;
					// Time since stepStartTime is subtracted from the server's wait, so a value of
					// zero or less means the video is ready now.
					var errorThreshold = (DateTime.Now - rewardedAdData.stepStartTime).TotalSeconds;
					var remainingTime = rewardedAdData.remaining_time_to_next_step - errorThreshold;

					var rewardTypeText = reward.IsGem ? "GEM" : "COIN";
					// Adds "S" only for amounts above 1.
					var pluralText = reward.amount > 1 ? "S" : string.Empty;
					string readyMessage = string.Format("WATCH A SHORT VIDEO TO EARN {0} FREE {1}{2} & UNLOCK NEXT REWARDS!", reward.amount, rewardTypeText, pluralText);
					if (remainingTime <= 0)
					{
						infoText.text = readyMessage;
						watchButton.gameObject.SetActive(true);
						cancelButton.gameObject.SetActive(true);
						waitButton.gameObject.SetActive(false);
						rewardedAdWatchButton.SetAmount(reward.amount, reward.IsGem);
					}
					else
					{
						string msg = string.Format("{0} {1}{2} REWARDED VIDEO IS IN PREPARATION...", reward.amount, rewardTypeText, pluralText);
						infoText.text = msg;
						watchButton.gameObject.SetActive(false);
						cancelButton.gameObject.SetActive(false);
						waitButton.gameObject.SetActive(true);

						// When the wait ends, the ready state is applied and the buttons are set
						// to full scale. The opening animation only grows buttons that were active
						// when it ran.
						Action countdownFinished = (Action)(() =>
						{
							infoText.text = readyMessage;
							watchButton.gameObject.SetActive(true);
							cancelButton.gameObject.SetActive(true);
							waitButton.gameObject.SetActive(false);

							cancelButton.transform.localScale = Vector3.one;
							watchButton.transform.localScale = Vector3.one;

							rewardedAdWatchButton.SetAmount(reward.amount, reward.IsGem);
							rewardedAdWatchButton.StartHeartbeat();
						});

						// Truncated to whole seconds, as for the event countdown.
						waitButtonCountdown.SetRemainingTime((float)(long)remainingTime);
						waitButtonCountdown.StartCountdown(countdownFinished, "IN {0:00}:{1:00}:{2:00}", null);
					}

					// The cell gets the same remainingTime, so its balloon counts down alongside
					// the wait button.
					rewardCell.SetCurrent(reward, sprite, remainingTime);
				}
				else
				{
					var sprite = i == cellCount-1 ? gem2 : gem1;
					rewardCell.SetQueued(reward, sprite);
				}
			}
		}

		/// <summary>
		/// The reward is cast to int for this event.
		/// </summary>
		private void SendAdMonetizationEvent(string state, string adId)
		{
			var taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy("rewarded", state, "lobby", "unity_ads", zTrackHelper.GetUserChipGemLevel());
			zTrackManager.SendAdMonetizationEvent((int)currentReward, taxonomy, adId);
		}

		private void SendAdPerformanceEvent()
		{
			var rewardType = isCurrentRewardGem ? "gem" : "coin";
			var adReward = zTrackHelper.GetAdReward(currentReward, rewardType);
			// Carries the current step number as text next to the coin or gem reward.
			var taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy("rewarded", "lobby", currentStep.ToString(), "pop_up_click", zTrackHelper.GetUserChipGemLevel());
			zTrackManager.SendAdPerformanceEvent(taxonomy, adReward);
		}
	}
}
