/*
 * Shows the privacy policy and terms agreement taken from a UserAgreement, opens its links, and on
 * accept dispatches a request updating both documents. SetPopup must run before any link button is
 * pressed, because every handler reads the stored userAgreement. The popup is dismissed on a
 * socket disconnect, and the back button does nothing. Text auto-sizing is switched off one second
 * after activation.
 */
using net.fendenor.ginrummy.signals;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class UserAgreementPopup : Popup
	{
		[SerializeField]
		private TextMeshProUGUI titleText = null;

		[SerializeField]
		private TextMeshProUGUI messageText = null;

		[SerializeField]
		private TextMeshProUGUI acceptButtonText = null;

		[SerializeField]
		private TextMeshProUGUI ppButtonText = null;

		[SerializeField]
		private TextMeshProUGUI tosButtonText = null;

		[SerializeField]
		private GameObject helpButtonObject = null;

		private UserAgreement userAgreement;

		[Inject]
		public UserAgreementRequestSignal userAgreementRequestSignal
		{
			get;
			set;
		}

		[Inject]
		public net.fendenor.gaminglib.network.SocketDisconnectedSignal socketDisconnectedSignal
		{
			get;
			set;
		}

		[PostConstruct(2)]
		public void PostConstructTwo()
		{
			// The listener is added after injection, and OnDestroy removes it.
			socketDisconnectedSignal.AddListener(SocketDisconnected);
		}

		protected override void OnDestroy()
		{
			socketDisconnectedSignal.RemoveListener(SocketDisconnected);
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			StartCoroutine(LateAutoSizeDisable());
		}

		/// <summary>
		/// Left empty, so the back button cannot close the agreement.
		/// </summary>
		public override void HandleBackButton()
		{
		}

		public void SetPopup(UserAgreement userAgreement)
		{
			this.userAgreement = userAgreement;
			titleText.text = userAgreement.text.title;
			messageText.text = userAgreement.text.message;
			acceptButtonText.text = userAgreement.text.button;
			ppButtonText.text = userAgreement.text.ppButton;
			tosButtonText.text = userAgreement.text.tosButton;
			// The help button is shown only when a help link is present.
			helpButtonObject.SetActive(!string.IsNullOrEmpty(userAgreement.helpLink));
		}

		public void AcceptButtonPressed()
		{
			// Accepting always updates both the privacy policy and the terms, tagged as coming
			// from game start.
			UserAgreementRequest signalValue = new UserAgreementRequest
			{
				updatePP = true,
				updateTOS = true,
				from = "gameStart"
			};
			userAgreementRequestSignal.Dispatch(signalValue);
			Dismiss();
		}

		public void PrivacyPolicyButtonPressed()
		{
			if (!string.IsNullOrEmpty(userAgreement.ppLink))
			{
				Application.OpenURL(userAgreement.ppLink);
			}
		}

		public void TermsOfServiceButtonPressed()
		{
			if (!string.IsNullOrEmpty(userAgreement.tosLink))
			{
				Application.OpenURL(userAgreement.tosLink);
			}
		}

		public void HelpButtonPressed()
		{
			// With no help link the button hides itself instead of opening anything.
			if (string.IsNullOrEmpty(userAgreement.helpLink))
			{
				helpButtonObject.SetActive(false);
			}
			else
			{
				Application.OpenURL(userAgreement.helpLink);
			}
		}

		private void SocketDisconnected(net.fendenor.gaminglib.network.SocketState socketState)
		{
			// Dismiss runs only while the popup's own object is active, so a disconnect while it
			// is hidden does nothing.
			if (base.gameObject.activeSelf)
			{
				Dismiss();
			}
		}

		private IEnumerator LateAutoSizeDisable()
		{
			// After one second, auto-sizing is turned off on all five texts, which leaves each at
			// the size it has by then.
			yield return new WaitForSeconds(1f);
			titleText.enableAutoSizing = false;
			messageText.enableAutoSizing = false;
			acceptButtonText.enableAutoSizing = false;
			ppButtonText.enableAutoSizing = false;
			tosButtonText.enableAutoSizing = false;
		}
	}
}
