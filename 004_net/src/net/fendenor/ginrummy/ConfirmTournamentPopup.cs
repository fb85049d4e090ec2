/*
 * Asks whether to give up a tournament after the close button on BuyLifeTournamentPopup, which
 * sets parentPopup. No resumes the parent's countdown, calls its Dismiss to end the tournament and
 * logs "user_closed". Yes and the back button resume the countdown and replay the parent's opening
 * animation so the purchase offer returns.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TMPro;
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.ginrummy;

namespace net.fendenor.ginrummy
{
	public class ConfirmTournamentPopup : Popup
	{
		[HideInInspector]
		public BuyLifeTournamentPopup parentPopup;

        [Inject]
        public TournamentAnalytics TournamentAnalytics { get; set; }

        protected override void OnActivate()
		{
			base.OnActivate();
			ProfileView.ShowAlwaysOnProfileView();
		}

		public void NoButtonPressed()
		{
			if (parentPopup != null)
			{
				parentPopup.ResumeCountdown();
				parentPopup.Dismiss();
			}
			TournamentAnalytics.SendLivesPurchaseNotSuccessEvent("user_closed");
			Dismiss();
		}

		public void YesButtonPressed()
		{
			if (parentPopup != null)
			{
				parentPopup.ResumeCountdown();
				StartCoroutine(OpenParentPopup());
			}
			Dismiss();
		}

		public override void HandleBackButton()
		{
			YesButtonPressed();
		}

		private IEnumerator OpenParentPopup()
		{
			// The true argument includes inactive children.
			UnityEngine.UI.Image[] childrenImages = parentPopup.gameObject.GetComponentsInChildren<UnityEngine.UI.Image>(true);
			TextMeshProUGUI[] childrenTexts = parentPopup.gameObject.GetComponentsInChildren<TextMeshProUGUI>(true);
			// A zero-duration fade sets every image and text to full alpha at once, whatever alpha
			// they were left at.
			foreach (UnityEngine.UI.Image image in childrenImages)
			{
				image.DOFade(1f, 0f);
			}
			foreach (TextMeshProUGUI textMeshProUGUI in childrenTexts)
			{
				textMeshProUGUI.DOFade(1f, 0f);
			}
			yield return OpeningAnimation(parentPopup.gameObject, popupOpeningTime, 0f, screenSizeScaleRatio);
			yield break;
		}
	}
}
