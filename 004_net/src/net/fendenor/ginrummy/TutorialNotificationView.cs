/*
 * Slides a tutorial notification panel in and out vertically and fills its text, calculation and
 * button areas. Start records the panel's resting x position and its height. Present and Hide then
 * run one coroutine that moves anchoredPosition.y between that height and 0 over about 0.3
 * seconds, and it fires openAction or closeAction at the end. isOpen is written only when an
 * animation finishes. Reset clears both callbacks and restores the default layout for the next
 * message.
 */
using System;
using System.Collections;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class TutorialNotificationView : View
	{
		[Serializable]
		public class CalculationText
		{
			public GameObject gameObject;
			public TextMeshProUGUI headerText;
			public TextMeshProUGUI leftHeaderText;
			public TextMeshProUGUI leftValueText;
			public TextMeshProUGUI rightHeaderText;
			public TextMeshProUGUI rightValueText;
			public TextMeshProUGUI totalValueText;

			/// <summary>
			/// Shows the calculation block and writes all three value texts and their colors in one
			/// call, so no text keeps a value from an earlier message.
			/// </summary>
			public void Set(string headerString, string leftHeaderString, string leftValueString,
				Color leftValueColor, string rightHeaderString, string rightValueString, Color rightValueColor,
				string totalValueString, Color totalValueColor)
			{
				gameObject.SetActive(true);
				headerText.text = headerString;
				leftHeaderText.text = leftHeaderString;
				leftValueText.text = leftValueString;
				leftValueText.color = leftValueColor;
				rightHeaderText.text = rightHeaderString;
				rightValueText.text = rightValueString;
				rightValueText.color = rightValueColor;
				totalValueText.text = totalValueString;
				totalValueText.color = totalValueColor;
			}
		}

		public Button greenButton;
		public TextMeshProUGUI greenButtonText;

		public TextMeshProUGUI infoText;
		public CalculationText calculationText;

		public GameObject greenButtonParent;
		public HorizontalLayoutGroup rightLayoutGroup;

		public Image avatar;
		public Sprite happySprite;
		public Sprite sadSprite;
		public Sprite winkSprite;

		public Action closeAction;
		public Action openAction;

		private float height;
		private float xPosition;
		private RectTransform rectTransform;

		public bool isOpen { get; private set; }

		protected override void Start()
		{
			base.Start();

			// Start must run before Present or Hide, because ToggleAnimation moves this cached
			// RectTransform and uses the x position and height saved here.
			rectTransform = gameObject.transform as RectTransform;
			height = rectTransform.sizeDelta.y;
			xPosition = rectTransform.anchoredPosition.x;
		}

		public void HideGreenButton()
		{
			greenButtonParent.SetActive(false);
			// Lets the remaining children fill the freed width; Reset turns this back off.
			rightLayoutGroup.childForceExpandWidth = true;
		}

		public void HideInfoText()
		{
			infoText.gameObject.SetActive(false);
		}

		public void GreenButtonPressed()
		{
			Hide();
		}

		public void Present()
		{
			gameObject.transform.SetAsLastSibling();

			// A coroutine can't start on an inactive object, so an inactive panel is only brought
			// to the front.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(ToggleAnimation(true));
			}
		}

		public void Hide()
		{
			// isOpen becomes true only at the end of the open animation, so Hide called before
			// then does nothing.
			if (isOpen)
			{
				isOpen = false;
				StartCoroutine(ToggleAnimation(false));
			}
		}

		public void Reset()
		{
			closeAction = null;
			openAction = null;

			if (rightLayoutGroup != null)
			{
				rightLayoutGroup.childForceExpandWidth = false;
			}
			if (greenButtonParent != null)
			{
				greenButtonParent.gameObject.SetActive(true);
			}
			if (calculationText != null)
			{
				calculationText.gameObject.SetActive(false);
			}
			if (infoText != null)
			{
				infoText.gameObject.SetActive(true);
			}
		}

		private IEnumerator ToggleAnimation(bool opening)
		{
			float currentDuration = 0f;
			float duration = 0.3f;
			while (currentDuration <= duration)
			{
				float timeRatio = currentDuration / duration;
				timeRatio = opening ? timeRatio : 1 - timeRatio;
				// Opening with a height of 200: at 0.15 s the ratio is 0.5 and y is 100, sliding
				// down to 0. Closing inverts the ratio, so y rises from 0 back to the height.
				rectTransform.anchoredPosition = new Vector2(xPosition, height * (1 - timeRatio));
				currentDuration += Time.deltaTime;
				yield return null;
			}
			// The loop ends on the first frame past 0.3 s without writing the end value, so the
			// final position is set exactly here.
			rectTransform.anchoredPosition = new Vector2(xPosition, height * (1 - (opening ? 1f : 0f)));
			isOpen = opening;

			if (opening)
			{
				if (openAction != null)
				{
					openAction.Invoke();
					// openAction is cleared after it runs, so it fires once. closeAction stays set
					// and runs on every close until Reset clears it.
					openAction = null;
				}
			}
			else
			{
				if (closeAction != null)
				{
					closeAction.Invoke();
				}
			}
		}
	}
}
