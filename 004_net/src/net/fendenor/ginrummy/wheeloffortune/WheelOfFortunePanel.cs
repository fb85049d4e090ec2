/*
 * A quest panel that slides down into view and shrinks away when closed. Open reads the current
 * quest event from the game model, computes its expiry, fills the sibling quest component and
 * picks a tab. It then starts a once-per-second expiry countdown shared by both tab labels, along
 * with the open animation. toggleAnimation and isOpen together gate Open and CloseButtonPressed,
 * so only one open or close animation runs at a time and each moves in its valid direction.
 */
using System;
using System.Collections;
using DG.Tweening;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy.wheeloffortune
{
	[RequireComponent(typeof(WheelOfFortuneQuests))]
	public class WheelOfFortunePanel : View
	{
		[SerializeField] 
		private GameObject freePanel;
		[SerializeField] 
		private GameObject boostPanel;

		[SerializeField] 
		private TextMeshProUGUI freeSpinDurationText;
		[SerializeField] 
		private TextMeshProUGUI boostSpinDurationText;

		[Inject]
		public GameModel gameModel { get; set; }

		public DateTime expirationDate;

		private bool isOpen;
		
		/// <summary>
		/// Non-null while an open or close animation runs; each animation clears it when it
		/// finishes.
		/// </summary>
		public IEnumerator toggleAnimation;

		public void FreeButtonPressed()
		{
			freePanel.SetActive(true);
			boostPanel.SetActive(false);
		}
		
		public void BoostButtonPressed()
		{
			freePanel.SetActive(false);
			boostPanel.SetActive(true);
		}

		public void Open()
		{
			if (toggleAnimation != null)
			{
				return;
			}
			if (isOpen)
			{
				return;
			}
			
			QuestEventResponse response = gameModel.questEventResponse;
			
			// Expiry is the receive time plus the remaining seconds from the server.
			expirationDate = response.receiveTime.AddSeconds(response.WOFEvent.remainingTime);
			WheelOfFortuneQuests quests = gameObject.GetComponent<WheelOfFortuneQuests>();
			quests.SetQuests(response.WOFEvent.quests, gameModel.questInfoResponse, response.IsExpired, false, true);
			// Earning the free spin switches to the boost tab, and earning the boost spin switches
			// to the free tab; with neither, the last active tab stays.
			if (response.FreeSpinEarned)
			{
				BoostButtonPressed();
			}
			else if (response.BoostSpinEarned)
			{
				FreeButtonPressed();
			}
			
			RectTransform rectTransform = GetComponent<RectTransform>();
			// Resets scale and position, since CloseAnimation leaves the panel shrunk to zero and
			// offset.
			rectTransform.localScale = GinRummyConstants.VECTOR_ONE;
			rectTransform.anchoredPosition = new Vector2(0, 0);
			gameObject.SetActive(true);
			
			// This countdown isn't tracked; it ends when expiry passes, or stops when the object
			// is deactivated.
			StartCoroutine(CountdownAnimation());
			
			toggleAnimation = OpenAnimation();
			StartCoroutine(toggleAnimation);
		}

		public void CloseButtonPressed(bool animated = true)
		{
			// A close without animation stops any running animation and hides the panel at once,
			// even part-way through opening.
			if (!animated)
			{
				if (toggleAnimation != null)
				{
					StopCoroutine(toggleAnimation);
					toggleAnimation = null;
				}
				isOpen = false;
				gameObject.SetActive(false);
				return;
			}
			if (toggleAnimation != null)
			{
				return;
			}
			if (!isOpen)
			{
				return;
			}
			StartCoroutine(CloseCoroutine());
		}

		private IEnumerator CloseCoroutine()
		{
			toggleAnimation = CloseAnimation();
			// toggleAnimation is set before starting, so the gate stays closed until
			// CloseAnimation clears it.
			yield return StartCoroutine(toggleAnimation);
			gameObject.SetActive(false);
		}

		private IEnumerator CloseAnimation()
		{
			const float scaleAnimationDuration = 0.3f;
			RectTransform rectTransform = GetComponent<RectTransform>();
			Vector2 initialPos = rectTransform.anchoredPosition;
			float targetPosX = 80;
			// Shrinks toward a point 80 units right and 80% of the height down while scaling to
			// zero.
			float targetPosY = -rectTransform.sizeDelta.y * 0.8f;
			float currentDuration = 0;
			// The <= test plus the clamp let the last frame reach ratio 1; the values set after
			// the loop pin the exact end state.
			while ( currentDuration <= scaleAnimationDuration )
			{
				currentDuration += Time.deltaTime;
				float ratio = Mathf.Clamp(currentDuration / scaleAnimationDuration, 0f, 1f);
				rectTransform.localScale = Vector3.Lerp(GinRummyConstants.VECTOR_ONE, GinRummyConstants.VECTOR_ZERO, ratio);
				rectTransform.anchoredPosition =
					Vector2.Lerp(initialPos, new Vector2(targetPosX, targetPosY), ratio);
				yield return null;
			}
			rectTransform.localScale = GinRummyConstants.VECTOR_ZERO;
			isOpen = false;
			toggleAnimation = null;
		}

		private IEnumerator OpenAnimation()
		{
			const float scaleAnimationDuration = 0.3f;
			RectTransform rectTransform = GetComponent<RectTransform>();
			float height = rectTransform.sizeDelta.y;
			float currentDuration = 0;
			while ( currentDuration <= scaleAnimationDuration )
			{
				currentDuration += Time.deltaTime;
				float timeRatio = Mathf.Clamp(currentDuration / scaleAnimationDuration, 0f, 1f);
				// Slides down by its own height; e.g. height 600 ends at (0, -600).
				rectTransform.anchoredPosition = new Vector2(0, -height * timeRatio);
				yield return null;
			}
			rectTransform.anchoredPosition = new Vector2(0, -height);
			isOpen = true;
			toggleAnimation = null;
		}
		
		private IEnumerator CountdownAnimation()
		{
			TimeSpan expireSpan = expirationDate - DateTime.Now;
			const string formatDate = "{0:00}:{1:00}:{2:00}";
			WaitForSeconds oneSecWait = new WaitForSeconds(1);
			while (expireSpan.TotalSeconds > 0)
			{
				// Casting TotalHours keeps hours past 24; e.g. 26.5 hours shows "26:30:00".
				string timeText = string.Format(formatDate, (int)expireSpan.TotalHours, expireSpan.Minutes, expireSpan.Seconds);
				freeSpinDurationText.text = timeText;
				boostSpinDurationText.text = timeText;
				yield return oneSecWait;
				expireSpan = expirationDate - DateTime.Now;
			}
		}
	}
}
