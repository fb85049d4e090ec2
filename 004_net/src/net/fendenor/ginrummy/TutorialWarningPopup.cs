/*
 * Warns a player about skipping the tutorial, with one of two fixed text sets, and routes the gray
 * and green buttons to caller-supplied callbacks before dismissing. The static methods keep two
 * bit flags in a single PlayerPrefs integer, one for a finished tutorial and one for a shown
 * defeat popup. ShouldShowInLobby returns true only while neither flag is set.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class TutorialWarningPopup : Popup
	{
		public enum State
		{
			TUTORIAL_LEAVE,
			FIRST_DEFEAT
		}

		private struct Content
		{
			public string description;

			public string grayButtonText;

			public string greenButtonText;
		}

		public const string AB_TEST_NAME = "tutorial_tip";

		public Action grayButtonAction;

		public Action greenButtonAction;

		[SerializeField]
		private Button grayButton = null;

		[SerializeField]
		private Button greenButton = null;

		[SerializeField]
		private TextMeshProUGUI description = null;

		[SerializeField]
		private TextMeshProUGUI grayButtonText = null;

		[SerializeField]
		private TextMeshProUGUI greenButtonText = null;

		private Content tutorialLeave = new Content
		{
			description = "Players that finish the tutorial have a <color=green>93%</color> chance to win more than those who don't.",
			grayButtonText = "EXIT\nTUTORIAL",
			greenButtonText = "CONTINUE\nTUTORIAL"
		};

		private Content firstDefeat = new Content
		{
			description = "Players that play the tutorial have a <color=green>93%</color> chance to win more than those who don't.",
			grayButtonText = "I DON'T\nCARE",
			greenButtonText = "PLAY\nTUTORIAL"
		};

		private const string PLAYER_PREF_KEY = "FirstDefeatNoTutorial";

		/// <summary>
		/// Any state other than TUTORIAL_LEAVE, which today is FIRST_DEFEAT, loads the first-defeat
		/// texts.
		/// </summary>
		public void Initialize(State state)
		{
			if (state == State.TUTORIAL_LEAVE)
			{
				LoadContent(tutorialLeave);
			}
			else
			{
				LoadContent(firstDefeat);
			}
		}

		private void LoadContent(Content content)
		{
			description.text = content.description;
			grayButtonText.text = content.grayButtonText;
			greenButtonText.text = content.greenButtonText;
		}

		protected override void Awake()
		{
			base.Awake();
			// Both buttons start at zero scale and only become visible through the opening
			// animations.
			grayButton.transform.localScale = Vector3.zero;
			greenButton.transform.localScale = Vector3.zero;
		}

		protected override IEnumerator ActivateAnimation()
		{
			StartCoroutine(base.ActivateAnimation());
			yield return StartCoroutine(OpeningAnimation(grayButton.gameObject, componentOpeningTime, componentDelayTime, 1f));
			yield return StartCoroutine(OpeningAnimation(greenButton.gameObject, componentOpeningTime, 0f, 1f));
		}

		protected override IEnumerator DeactivateAnimation()
		{
			// Closing reverses the opening order: green first, then gray, then the base animation.
			yield return StartCoroutine(ClosingAnimation(greenButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(ClosingAnimation(grayButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(base.DeactivateAnimation());
		}

		protected override void OnDismiss()
		{
			base.OnDismiss();
			// Clearing the callbacks means they must be set again before the next showing.
			grayButtonAction = null;
			greenButtonAction = null;
		}

		public void GrayButtonPressed()
		{
			if (grayButtonAction != null)
			{
				grayButtonAction();
			}
			Dismiss();
		}

		public void GreenButtonPressed()
		{
			if (greenButtonAction != null)
			{
				greenButtonAction();
			}
			Dismiss();
		}

		public override void HandleBackButton()
		{
			// The back button counts as the gray choice, so it runs grayButtonAction.
			GrayButtonPressed();
		}

		public static void InformTutorialEnd()
		{
			// A missing key reads as 0. Bit 1 marks a finished tutorial; it is OR-ed in so bit 2
			// is kept, and it is only written when not already set.
			int @int = PlayerPrefs.GetInt(PLAYER_PREF_KEY);
			if ((@int & 1) == 0)
			{
				PlayerPrefs.SetInt(PLAYER_PREF_KEY, @int | 1);
			}
		}

		public static void InformDefeatPopupShow()
		{
			// Bit 2 marks that the defeat popup was shown. For example, a stored 1 becomes 3.
			int @int = PlayerPrefs.GetInt(PLAYER_PREF_KEY);
			if ((@int & 2) == 0)
			{
				PlayerPrefs.SetInt(PLAYER_PREF_KEY, @int | 2);
			}
		}

		public static bool ShouldShowInLobby()
		{
			int @int = PlayerPrefs.GetInt(PLAYER_PREF_KEY);
			// Masking with 3 tests both flags. Stored values of 0 give true, while 1, 2 or 3 give
			// false.
			return (@int & 3) == 0;
		}
	}
}
