/*
 * Shows a rewarded-ad offer with a watch button and a cancel button, and hands each choice back to
 * the caller through the two Action fields. Callers set the texts, the callbacks and either
 * bonusAmount/isGem or watchInfoMessage before the popup opens, because ActivateAnimation reads
 * them after the buttons have animated in. OnDismiss then clears both callbacks.
 */
using net.fendenor.ginrummy.signals;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class RewardedAdPopup : Popup
	{
		[SerializeField]
		private TextMeshProUGUI headerText = null;

		[SerializeField]
		private TextMeshProUGUI infoText = null;

		[SerializeField]
		private Button watchButton = null;

		[SerializeField]
		private Button cancelButton = null;

		[SerializeField]
		private RewardedAdWatchButton rewardedAdWatchButton = null;

		public Action cancelButtonAction;
		public Action watchButtonAction;
		[HideInInspector]
		public long bonusAmount;
		[HideInInspector]
		public bool isGem;
		[HideInInspector]
		public string watchInfoMessage;

		protected override void Awake()
		{
			base.Awake();
			// Both buttons start at zero scale, so they stay invisible until the opening
			// animations in ActivateAnimation run on them.
			cancelButton.transform.localScale = Vector3.zero;
			watchButton.transform.localScale = Vector3.zero;
		}

		protected override IEnumerator ActivateAnimation()
		{
			// The base animation is started without being awaited, so it runs alongside the button
			// animations; the cancel button opens first, then the watch button.
			StartCoroutine(base.ActivateAnimation());
			yield return StartCoroutine(OpeningAnimation(cancelButton.gameObject, componentOpeningTime, componentDelayTime, 1f));
			yield return StartCoroutine(OpeningAnimation(watchButton.gameObject, componentOpeningTime, 0f, 1f));
			rewardedAdWatchButton.StartHeartbeat();
			// A positive bonusAmount takes priority over watchInfoMessage; with a zero bonus and
			// an empty message the watch button gets neither.
			if (bonusAmount > 0L)
			{
				rewardedAdWatchButton.SetAmount(bonusAmount, isGem);
			}
			else if (!string.IsNullOrEmpty(watchInfoMessage))
			{
				rewardedAdWatchButton.SetInfo(watchInfoMessage);
			}
		}

		protected override IEnumerator DeactivateAnimation()
		{
			// Closing runs in the reverse of the opening order: the watch button, then the cancel
			// button, and the base animation last.
			rewardedAdWatchButton.StopHeartbeat();
			yield return StartCoroutine(ClosingAnimation(watchButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(ClosingAnimation(cancelButton.gameObject, componentClosingTime, 0f, 1f));
			yield return StartCoroutine(base.DeactivateAnimation());
		}

		protected override void OnDismiss()
		{
			base.OnDismiss();
			// Clearing the callbacks means they must be assigned again before each showing.
			watchButtonAction = null;
			cancelButtonAction = null;
		}

		public void SetTexts(string header, string info)
		{
			headerText.text = header;
			infoText.text = info;
		}

		public void WatchButtonPressed()
		{
			// The callback runs before Dismiss, so it still sees the popup in its open state.
			if (watchButtonAction != null)
			{
				watchButtonAction();
			}
			Dismiss();
		}

		public void CancelButtonPressed()
		{
			if (cancelButtonAction != null)
			{
				cancelButtonAction();
			}
			Dismiss();
		}

		public override void HandleBackButton()
		{
			CancelButtonPressed();
		}
	}
}
