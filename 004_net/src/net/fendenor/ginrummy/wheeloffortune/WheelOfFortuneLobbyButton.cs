/*
 * Lobby entry button for the wheel event. UpdateEventProgress reads the latest quest event
 * response and decides whether the event is active. When active, the button is enabled, the
 * grayscale material is cleared, the wheels spin, time left and completed quest checks are shown,
 * and a tooltip may appear once. When inactive, the button is grayed, rotation stops, checks are
 * cleared and a countdown to the next event is shown, with a new quest event request dispatched
 * once that start time passes. Pressing the button opens the wheel scene and hides root components
 * in the transition callback.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy.wheeloffortune
{
	public class WheelOfFortuneLobbyButton : View
	{
		/// <summary>
		/// These PlayerPrefs keys make the tooltip check and the tooltip display happen at most
		/// once per device.
		/// </summary>
		private const string checkOnceKey = "WOFLobbyButtonCheckOnceKey";
		private const string tooltipKey = "WOFLobbyButtonTooltipKey";
		
		[SerializeField] 
		private RectTransform outerWheel;
		[SerializeField] 
		private RectTransform innerWheel;
		[SerializeField] 
		private Button button;
		[SerializeField] 
		private Image[] images;
		[SerializeField] 
		private CanvasGroup tooltip;
		[SerializeField] 
		private GameObject[] leftChecks;
		[SerializeField] 
		private GameObject[] rightChecks;
		[SerializeField]
		private GameObject timerBackground;
		[SerializeField]
		private TextMeshProUGUI timerText;
		[SerializeField]
		private Countdown countdown;
		[SerializeField]
		private Material grayScale;
		
		[Inject]
		public GameModel gameModel { get; set; }
		
		[Inject]
		public UserModel userModel { get; set; }
		
		[Inject]
		public QuestEventRequestSignal questEventRequestSignal { get; set; }

		public bool IsActive { get; private set; }

		public void UpdateEventProgress()
		{
			QuestEventResponse response = gameModel.questEventResponse;
			// Inactive when there is no valid event, the spin is already made, or the event
			// expired with no quest completed; && binds tighter than || here.
			if (response == null || !response.isSuccess() || response.WOFEvent == null || response.WOFEvent.isSpinMade ||
			    response.IsExpired && response.CompleteQuestCount == 0)
			{
				IsActive = false;
			}
			else
			{
				// Otherwise active, unless this user's expire display key is set and no spin is
				// available.
				IsActive = !PlayerPrefs.HasKey(GinRummyConstants.GetWheelOfFortuneExpireDisplayKey(userModel.UserId)) ||
				           response.CanSpin;
			}
			if (IsActive)
			{
				SetEventActive();
			}
			else
			{
				SetEventInactive();
			}
		}

		[UsedImplicitly]
		public void ButtonPressed()
		{
			Action callBack = () =>
				FindObjectOfType<RootComponents>().SetActiveRootComponents(false);
			AnimatedSceneTransition.OpenScene(SceneMeta.Type.WHEEL_OF_FORTUNE, callBack);
		}

		private void StartRotation()
		{
			StopRotation();
			// Incremental loops add the rotation again every 2-second cycle, so the wheels turn
			// forever: outer by -150° and inner by +90° per cycle. StopRotation kills old tweens
			// first so repeated calls don't stack.
			outerWheel.DOBlendableLocalRotateBy(new Vector3(0,0,-150), 2).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
			innerWheel.DOBlendableLocalRotateBy(new Vector3(0,0,90), 2).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
		}

		private void StopRotation()
		{
			outerWheel.DOKill();
			innerWheel.DOKill();
		}
		
		private void SetRemainingTime()
		{
			timerBackground.SetActive(true);
			timerText.gameObject.SetActive(true);
			QuestEventResponse response = gameModel.questEventResponse;
			if (response.IsExpired)
			{
				timerText.fontSize = 12f;
				timerText.text = "SPIN&COLLECT";
			}
			else
			{
				// Expiry is the receive time plus the server's remaining seconds; e.g. 90000 s
				// left is 25 hours, and the ceiling of 1.04 days gives "Ends in 2 Days".
				TimeSpan leftExpireTime = response.receiveTime.AddSeconds(response.WOFEvent.remainingTime) - DateTime.Now;
				double leftDays = Math.Ceiling(leftExpireTime.TotalDays);
				if (leftDays > 1)
				{
					timerText.fontSize = 14f;
					timerText.text = "Ends in " + leftDays + " Days";
				}
				else
				{
					// At one day or less, a live countdown takes over; its callback checks
					// timerText because the button may be destroyed before it fires.
					timerText.fontSize = 22f;
					var callBack = new Action(() =>
					{
						if (timerText != null)
						{
							timerText.fontSize = 12f;
							timerText.text = "SPIN&COLLECT";
						}
					});
					countdown.SetRemainingTime(leftExpireTime);
					countdown.StartCountdown(callBack);
				}
			}
		}

		private void SetRemainingTimeToNextEvent()
		{
			// Once the start time has passed, the timer is hidden. Setting the time to MinValue
			// afterwards means the request is dispatched only once per known start time.
			if (gameModel.nextQuestEventStartTime < DateTime.Now)
			{
				timerBackground.SetActive(false);
				timerText.gameObject.SetActive(false);
				if (gameModel.nextQuestEventStartTime > DateTime.MinValue)
				{
					questEventRequestSignal.Dispatch();
					gameModel.nextQuestEventStartTime = DateTime.MinValue;
				}
			}
			else
			{
				timerBackground.SetActive(true);
				timerText.gameObject.SetActive(true);
				timerText.fontSize = 15f;
				TimeSpan leftTime = gameModel.nextQuestEventStartTime - DateTime.Now;
				// E.g. 30 hours left shows "2 days" and 5.5 hours shows "6 hours"; within the last
				// hour a countdown runs and re-requests the event at the end if the lobby is the
				// top scene.
				if (leftTime.TotalHours > 24)
				{
					timerText.text = "Start in:\n" + (int)Math.Ceiling(leftTime.TotalDays) + " days";
				}
				else if (leftTime.TotalHours > 1)
				{
					timerText.text = "Start in:\n" + (int)Math.Ceiling(leftTime.TotalHours) + " hours";
				}
				else
				{
					var callBack = new Action(() =>
					{
						if (GinCamera.GetTopScene().IsLobby())
						{
							questEventRequestSignal.Dispatch();
						}
					});
					const string timeFormat = "{0:00}:{1:00}:{2:00}";
					string format = "Start in:\n" + timeFormat;
					countdown.SetRemainingTime(leftTime);
					countdown.StartCountdown(callBack, format);
				}
			}
		}

		private void SetEventActive()
		{
			button.interactable = true;
			// A null material returns the images to their default UI material.
			SetImagesMaterial(null);
			StartRotation();
			SetRemainingTime();
			QuestEventResponse response = gameModel.questEventResponse;
			SetChecks(leftChecks, response.CompleteFreeSpinQuestCount);
			SetChecks(rightChecks, response.CompleteBoostSpinQuestCount);
			// The tooltip starts hidden; ShowTooltip may fade it in.
			tooltip.alpha = 0f;
			ShowTooltip();
		}
		
		private void SetEventInactive()
		{
			button.interactable = false;
			SetImagesMaterial(grayScale);
			StopRotation();
			SetRemainingTimeToNextEvent();
			SetChecks(leftChecks, 0);
			SetChecks(rightChecks, 0);
			tooltip.alpha = 0f;
		}

		private void ShowTooltip()
		{
			// checkOnceKey is set on the first active check whatever the outcome, so the tooltip
			// is considered only once; it also needs the tutorial key set and tooltipKey unset.
			if (PlayerPrefs.HasKey(checkOnceKey))
			{
				return;
			}
			PlayerPrefs.SetInt(checkOnceKey, 1);
			if (!PlayerPrefs.HasKey("WheelOfFortuneTutorialKey") || PlayerPrefs.HasKey(tooltipKey))
			{
				return;
			}
			PlayerPrefs.SetInt(tooltipKey, 1);
			tooltip.DOFade(1f, 0.5f);
			// Fades the tooltip out again after 10 seconds.
			DOTween.Sequence().PrependInterval(10f).Append(tooltip.DOFade(0f, 0.5f));
		}

		private void SetChecks(GameObject[] checks, int completeCount)
		{
			int checkCount = checks.Length;
			for (int i = 0; i < checkCount; i++)
			{
				// E.g. completeCount 2 shows the first two checks and hides the rest.
				checks[i].SetActive(completeCount > i);
			}
		}

		private void SetImagesMaterial(Material material)
		{
			int count = images.Length;
			for (int i = 0; i < count; i++)
			{
				images[i].material = material;
			}
		}
	}
}
