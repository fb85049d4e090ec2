/*
 * Generic yes/no popup whose texts and actions the caller fills in before presenting. Both buttons
 * start at zero scale and animate in after the base animation begins; the back button acts as No.
 * Each press runs its action if set and then dismisses, and OnDismiss clears both actions, so they
 * must be set again for every presentation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

namespace net.fendenor.ginrummy
{
	public class ConfirmPopup : Popup
	{
		public TextMeshProUGUI headerText;
		public TextMeshProUGUI infoText;
		public TextMeshProUGUI yesButtonText;
		public TextMeshProUGUI noButtonText;
		public Action yesButtonAction;
		public Action noButtonAction;

		[SerializeField]
		public Button yesButton;
		[SerializeField]
		public Button noButton;
		/// <summary>
		/// Set by Unity's OnApplicationQuit message and reset on each activation; while true, the
		/// closing animations are skipped.
		/// </summary>
		private bool isApplicationQuitting;

		protected override void Awake()
		{
			base.Awake();
			noButton.transform.localScale = Vector3.zero;
			yesButton.transform.localScale = Vector3.zero;
		}

		protected override IEnumerator ActivateAnimation()
		{
			isApplicationQuitting = false;
			StartCoroutine(base.ActivateAnimation());
			yield return StartCoroutine(OpeningAnimation(noButton.gameObject, componentOpeningTime, componentDelayTime, 1f));
			yield return StartCoroutine(OpeningAnimation(yesButton.gameObject, componentOpeningTime, 0f, 1f));
			yield break;
		}

		protected override IEnumerator DeactivateAnimation()
		{
			if (isApplicationQuitting)
			{
				yield break;
			}
			yield return StartCoroutine(ClosingAnimation(yesButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(ClosingAnimation(noButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(base.DeactivateAnimation());
			yield break;
		}

		protected override void OnDismiss()
		{
			base.OnDismiss();
			yesButtonAction = null;
			noButtonAction = null;
		}

		public void YesButtonPressed()
		{
			if (yesButtonAction != null)
			{
				yesButtonAction();
			}
			Dismiss();
		}

		public void NoButtonPressed()
		{
			if (noButtonAction != null)
			{
				noButtonAction();
			}
			Dismiss();
		}

		public override void HandleBackButton()
		{
			NoButtonPressed();
		}

		private void OnApplicationQuit()
		{
			isApplicationQuitting = true;
		}
	}
}
