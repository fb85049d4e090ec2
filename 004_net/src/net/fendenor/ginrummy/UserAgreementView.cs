/*
 * Shows the privacy policy and terms of service buttons, labelled from the agreement text. Each
 * button gets an update marker when the agreement is optional and that document changed. Pressing
 * a button clears its marker, reports the first view of an updated document through the request
 * signal with the source help, and opens the document's link. Without an agreement or a link, the
 * press does nothing.
 */
using System.Collections;
using net.fendenor.ginrummy.signals;
using TMPro;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace net.fendenor.ginrummy {

	public class UserAgreementView : View {

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public UserAgreementRequestSignal userAgreementRequestSignal { get; set; }

		[SerializeField]
		private TextMeshProUGUI ppButtonText;

		[SerializeField]
		private TextMeshProUGUI tosButtonText;
		
		[SerializeField]
		private GameObject ppButtonIndicator;

		[SerializeField]
		private GameObject tosButtonIndicator;

		protected override void OnEnable() {
			base.OnEnable();
			ppButtonText.enableAutoSizing = true;
			tosButtonText.enableAutoSizing = true; // it is important if there are more lines

			if (userModel.userAgreement != null) {
				ppButtonText.text = userModel.userAgreement.text.ppButton;
				tosButtonText.text = userModel.userAgreement.text.tosButton;

				var optional = !userModel.userAgreement.IsMandatory;
				ppButtonIndicator.SetActive(optional && userModel.userAgreement.ppUpdated);
				tosButtonIndicator.SetActive(optional && userModel.userAgreement.tosUpdated);
			}
			
			// TextMeshPro auto sizing stays on for one second after enabling and is then switched
			// off, so the sizes chosen in that second stay fixed.
			StartCoroutine(LateAutoSizeDisable());
		}

		protected override void OnDisable() {
			base.OnDisable();
			ppButtonText.enableAutoSizing = false;
			tosButtonText.enableAutoSizing = false;
		}

		public void PrivacyPolicyButtonPressed() {
			if (userModel.userAgreement == null || string.IsNullOrEmpty(userModel.userAgreement.ppLink)) return;

			ppButtonIndicator.SetActive(false);
			if (userModel.userAgreement.ppUpdated) {
				// The flag is cleared before dispatching, so later presses only open the link.
				userModel.userAgreement.ppUpdated = false;
				userAgreementRequestSignal.Dispatch(new UserAgreementRequest {updatePP = true, from = "help"});
			}
			
			Application.OpenURL(userModel.userAgreement.ppLink);
		}

		public void TermsOfServiceButtonPressed(){
			if (userModel.userAgreement == null || string.IsNullOrEmpty(userModel.userAgreement.tosLink)) return;

			tosButtonIndicator.SetActive(false);
			if (userModel.userAgreement.tosUpdated) {
				userModel.userAgreement.tosUpdated = false;
				userAgreementRequestSignal.Dispatch(new UserAgreementRequest {updateTOS = true, from = "help"});
			}
			
			Application.OpenURL(userModel.userAgreement.tosLink);
		}

		private IEnumerator LateAutoSizeDisable() {
			yield return new WaitForSeconds(1);
			ppButtonText.enableAutoSizing = false;
			tosButtonText.enableAutoSizing = false;
		}
	}
}
