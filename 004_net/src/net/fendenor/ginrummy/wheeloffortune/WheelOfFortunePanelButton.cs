/*
 * Wheel panel button that shows quest checks, a normal or gray state with an alert message, and a
 * time panel that slides in to count down the event's last stretch. When enabled, it starts a
 * countdown if less than an hour remains. The hourly signal restarts the countdown, either for the
 * whole final hour or for a 10-second display. A single countdown coroutine is tracked in
 * countdown: it is stopped on disable and before each restart, and cleared when its slide-out
 * finishes. Reset and SetGray swap the check and button sprites between the normal and gray looks.
 */
using System;
using System.Collections;
using DG.Tweening;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
	public class WheelOfFortunePanelButton : View
	{
		[SerializeField] 
		private Image[] leftChecks;
		[SerializeField] 
		private Image[] rightChecks;
		[SerializeField]
		private Image buttonImage;
		[SerializeField]
		private TextMeshProUGUI alertText;
		[SerializeField]
		private Image alertBackground;
		[SerializeField] 
		private GameObject exclamationBackground;
		[SerializeField]
		private GameObject exclamation;
		[SerializeField] 
		private Sprite buttonSprite;
		[SerializeField] 
		private Sprite grayButtonSprite;
		[SerializeField] 
		private Sprite blueCheck;
		[SerializeField] 
		private Sprite yellowCheck;
		[SerializeField] 
		private Sprite grayCheck;
		[SerializeField]
		private Transform timePanel;
		[SerializeField] 
		private float timePanelPosY;
		[SerializeField]
		private TextMeshProUGUI timeText;
		[SerializeField]
		private Button button;

		/// <summary>
		/// Set by SetGray and cleared by Reset, so it is null in the normal state.
		/// </summary>
		[HideInInspector]
		public string notificationMessage;

		[Inject]
		public QuestEventHourlySignal questEventHourlySignal { get; set; }
		
		[Inject]
		public GameModel gameModel { get; set; }

		private IEnumerator countdown;

		protected override void Start()
		{
			base.Start();
			// Added in Start and removed in OnDestroy, so the listener stays through disable;
			// OnHourlySignal ignores calls while the object is inactive.
			questEventHourlySignal.AddListener(OnHourlySignal);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			questEventHourlySignal.RemoveListener(OnHourlySignal);
		}
		
		protected override void OnEnable()
		{
			base.OnEnable();
			// The method returns early if gameModel or a successful response is not yet available.
			StartCountdownForLessThanHour();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (countdown != null)
			{
				StopCoroutine(countdown);
				countdown = null;
			}
			// Hidden directly, because the stopped coroutine never reaches its slide-out.
			timePanel.gameObject.SetActive(false);
		}
		
		public void Reset()
		{
			int leftCount = leftChecks.Length;
			for (int i = 0; i < leftCount; i++)
			{
				leftChecks[i].sprite = blueCheck;
			}
			int rightCount = rightChecks.Length;
			for (int i = 0; i < rightCount; i++)
			{
				rightChecks[i].sprite = yellowCheck;
			}
			buttonImage.sprite = buttonSprite;
			exclamation.SetActive(false);
			exclamationBackground.SetActive(false);
			alertText.gameObject.SetActive(false);
			alertBackground.gameObject.SetActive(false);
			notificationMessage = null;
		}
		
		public void SetGray(string message)
		{
			int leftCount = leftChecks.Length;
			for (int i = 0; i < leftCount; i++)
			{
				leftChecks[i].sprite = grayCheck;
			}
			int rightCount = rightChecks.Length;
			for (int i = 0; i < rightCount; i++)
			{
				rightChecks[i].sprite = grayCheck;
			}
			buttonImage.sprite = grayButtonSprite;
			exclamation.SetActive(true);
			exclamationBackground.SetActive(true);
			alertText.gameObject.SetActive(false);
			alertBackground.gameObject.SetActive(false);
			notificationMessage = message;
		}

		public void AnimateQuestProgress()
		{
			alertText.gameObject.SetActive(true);
			alertBackground.gameObject.SetActive(true);
			alertText.transform.localScale = GinRummyConstants.VECTOR_ZERO;
			// Starts transparent and at zero scale so the fade-in grows from nothing.
			alertText.color = ViewUtil.GetColorWithAlpha(alertText.color, 0);
			alertBackground.color = ViewUtil.GetColorWithAlpha(alertBackground.color, 0);
			const float animationDuration = 0.5f;
			DOTween.Sequence()
				.Append(alertText.DOFade(1f, animationDuration))
				.Join(alertText.transform.DOScale(1f, animationDuration))
				.Join(alertBackground.DOFade(0.66f, animationDuration));
			// A separate sequence waits 3 s, past the 0.5 s fade-in, then fades out and hides both
			// objects.
			DOTween.Sequence().PrependInterval(3f)
				.Append(alertText.DOFade(0f, animationDuration))
				.Join(alertText.transform.DOScale(0f, animationDuration))
				.Join(alertBackground.DOFade(0f, animationDuration))
				.OnComplete(() =>
				{
					alertText.gameObject.SetActive(false);
					alertBackground.gameObject.SetActive(false);
				});
		}
		
		public void SetQuestComplete(int leftCount, int rightCount, bool animate)
		{
			SetChecks(leftChecks, leftCount, animate);
			SetChecks(rightChecks, rightCount, animate);
		}

		private void SetChecks(Image[] checks, int completeCount, bool animate)
		{
			int checkCount = checks.Length;
			if (animate)
			{
				for (int i = 0; i < checkCount; i++)
				{
					// Check i counts as complete when completeCount >= i+1; e.g. 3 fills checks
					// 0-2 and blinks index 2, the newest. In animated mode, checks past the count
					// are left as they are.
					if (completeCount >= i + 1)
					{
						if (i == completeCount - 1)
						{
							AnimateCheck(checks[i]);
						}
						else
						{
							Image image = checks[i];
							image.gameObject.SetActive(true);
							// A zero-duration fade sets alpha to 1 at once, undoing any earlier
							// fade that left the check transparent.
							image.DOFade(1f, 0f);
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < checkCount; i++)
				{
					if (completeCount >= i + 1)
					{
						Image image = checks[i];
						image.gameObject.SetActive(true);
						image.DOFade(1f, 0f);
					}
					else
					{
						checks[i].gameObject.SetActive(false);
					}
				}
			}
		}
		
		private void AnimateCheck(Image check)
		{
			check.gameObject.SetActive(true);
			// Six yoyo loops fade out and in three times, ending fully visible.
			check.DOFade(0, 0.5f).SetLoops(6, LoopType.Yoyo);
		}
		
		private void OnHourlySignal()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			if (countdown != null)
			{
				StopCoroutine(countdown);
			}
			DateTime expirationDate = gameModel.questEventResponse.receiveTime.AddSeconds(gameModel.questEventResponse.WOFEvent.remainingTime);
			// Within one second of exactly one hour left, counts down the whole final hour;
			// otherwise the panel shows for 10 seconds.
			if (Math.Abs((expirationDate - DateTime.Now).TotalSeconds - 3600) < 1)
			{
				countdown = Countdown(3600, expirationDate);
				StartCoroutine(countdown);
			}
			else
			{
				const int animationDuration = 10;
				countdown = Countdown(animationDuration, expirationDate);
				StartCoroutine(countdown);
			}
		}

		private void StartCountdownForLessThanHour()
		{
			if (gameModel == null || gameModel.questEventResponse == null || !gameModel.questEventResponse.isSuccess())
			{
				return;
			}
			if (countdown != null)
			{
				StopCoroutine(countdown);
				countdown = null;
			}
			DateTime expirationDate = gameModel.questEventResponse.receiveTime.AddSeconds(gameModel.questEventResponse.WOFEvent.remainingTime);
			double remainingSeconds = (expirationDate - DateTime.Now).TotalSeconds;
			// E.g. 1800 s left runs an 1800-step countdown; with an hour or more left, nothing
			// shows until the hourly signal.
			if (remainingSeconds < 3600)
			{
				countdown = Countdown((float) remainingSeconds, expirationDate);
				StartCoroutine(countdown);
			}
		}

		private IEnumerator Countdown(float duration, DateTime expirationDate)
		{
			TimeSpan expireSpan = expirationDate - DateTime.Now;
			const string formatDate = "{0:00}:{1:00}:{2:00}";
			timeText.text = string.Format(formatDate, (int)expireSpan.TotalHours, expireSpan.Minutes, expireSpan.Seconds);
			timePanel.gameObject.SetActive(true);
			// Starts 50 units above its resting Y and slides down in 0.5 s.
			timePanel.localPosition = new Vector3(
				timePanel.localPosition.x,
				timePanelPosY + 50f,
				timePanel.localPosition.z);
			timePanel.DOLocalMoveY(timePanelPosY, 0.5f, false);
			const float interval = 1;
			WaitForSeconds oneSecWait = new WaitForSeconds(interval);
			float currentDuration = 0f;
			// Duration is counted in 1-second steps, not real elapsed time; the loop also ends at
			// expiry.
			while (currentDuration < duration && expireSpan.TotalSeconds > 0)
			{
				currentDuration += interval;
				yield return oneSecWait;
				expireSpan = expirationDate - DateTime.Now;
				timeText.text = string.Format(formatDate, (int)expireSpan.TotalHours, expireSpan.Minutes, expireSpan.Seconds);
			}
			// Slides back up, then hides the panel and clears countdown so later starts know none
			// is running.
			timePanel.DOLocalMoveY(timePanelPosY + 50f, 0.5f, false).OnComplete(() =>
			{
				timePanel.gameObject.SetActive(false);
				countdown = null;
			});
		}
	}
}
