/*
 * A help panel with feedback, FAQ and user agreement tabs. It opens and closes by toggling its
 * game object and canvas together, and stays registered with the back button handler while open.
 * Init hands the screenshot to the feedback tab's form, makes that form close the panel after
 * sending, and selects the starting tab. Selecting a tab shows its view, moves it last in sibling
 * order and enlarges its header, while the other two are deselected. The screenshot belongs to
 * this panel and is destroyed whenever the panel is disabled.
 */
using System;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using TMPro;
using UnityEngine;
using strange.extensions.mediation.impl;

namespace net.fendenor.ginrummy {

	public class HelpView : View, IBackButtonHandler {
		/// <summary>
		/// Pairs a tab's content view with its tab button. Selection is expressed only through
		/// active state, sibling order and header font size.
		/// </summary>
		[Serializable]
		public class HelpTab {

			public GameObject view;
			public GameObject tab;
			public TextMeshProUGUI tabHeader;

			public void SetSelected() {
				view.SetActive(true);
				tab.transform.SetAsLastSibling();
				tabHeader.fontSize = 56; //align with prefab
			}

			public void SetDeselected() {
				view.SetActive(false);
				tab.transform.SetAsFirstSibling();
				tabHeader.fontSize = 42; //align with prefab
			}
			
			public void SetTabWidth(float width) {
				var rectTransform = tab.GetComponent<RectTransform>();
				var sizeDelta = rectTransform.sizeDelta;
				sizeDelta.x = width;
				rectTransform.sizeDelta = sizeDelta;
			}
		}

		[Inject]
		public IAudioManager audioManager { get; set; }

		[Inject]
		public IPeakLogger logger { get; set; }

		[Inject]
		public LobbyModel lobbyModel { get; set; }
		
		[Inject]
		public UserModel userModel { get; set; }

		[SerializeField]
		private HelpTab feedback;

		[SerializeField]
		private HelpTab faq;

		[SerializeField]
		private HelpTab userAgreement;
		
		[SerializeField]
		private GameObject userAgreementIndicator;

		[SerializeField]
		private FAQScroller faqScroller;

		[SerializeField]
		private RectTransform tabBody;

		private Texture2D screenshot;
		private Canvas canvas;

		protected override void Awake() {
			base.Awake();
			canvas = GetComponent<Canvas>();
		}

		protected override void Start() {
			base.Start();
			// Dividing by 3.1 instead of 3 leaves a little spare width across the three tabs; for
			// example, a 930-unit body gives tabs 300 units wide.
			var tabWidth = (tabBody.rect.size.x / 3.1f);
			
			feedback.SetTabWidth(tabWidth);
			faq.SetTabWidth(tabWidth);
			userAgreement.SetTabWidth(tabWidth);
		}

		protected override void OnEnable() {
			base.OnEnable();
			logger.I($"{name} activated.");
		}

		protected override void OnDisable() {
			base.OnDisable();
			// Because the texture is freed on every disable, a screenshot passed to Init lasts
			// only until the panel next closes.
			if (screenshot != null) {
				Destroy(screenshot);
			}
			logger.I($"{name} disabled.");
		}

		public void Init(Texture2D screenshotTexture, HelpTabType openTab = HelpTabType.Feedback) {
			screenshot = screenshotTexture;
			AdjustFeedbackView();
			OpenInitialTab(openTab);
		}

		public void HandleBackButton() {
			CloseCanvas();
		}

		public void FeedbackButtonPressed() {
			faq.SetDeselected();
			feedback.SetSelected();
			userAgreement.SetDeselected();
			SetUserAgreementIndicator();
		}

		public void UserAgreementButtonPressed() {
			faq.SetDeselected();
			feedback.SetDeselected();
			userAgreement.SetSelected();
			// Opening the agreement tab hides its update marker; the other two tabs recompute it.
			userAgreementIndicator.SetActive(false);
		}

		public void FAQButtonPressed() {
			faq.SetSelected();
			feedback.SetDeselected();
			userAgreement.SetDeselected();
			SetUserAgreementIndicator();
			
			// The parent moves one unit and straight back, so its net position is unchanged; the
			// round trip only touches its anchored position before the scroller initializes.
			var SCROLLER_REFRESH_ANCHOR = Vector2.one;
			RectTransform rectTransform = faqScroller.gameObject.transform.parent as RectTransform;
			rectTransform.anchoredPosition += SCROLLER_REFRESH_ANCHOR;
			rectTransform.anchoredPosition -= SCROLLER_REFRESH_ANCHOR;
			
			faqScroller.Initialize();
		}

		public void OpenCanvas() {
			lobbyModel.IsHelpViewActive = true;
			gameObject.SetActive(true);
			canvas.enabled = true;
			GetComponent<BackButtonHandler>().Register(this);
		}

		public void CloseCanvas() {
			audioManager.PlaySfx("Popup close");
			lobbyModel.IsHelpViewActive = false;
			gameObject.SetActive(false);
			canvas.enabled = false;
			GetComponent<BackButtonHandler>().Unregister(this);
			faq.SetDeselected();
			feedback.SetDeselected();
			userAgreement.SetDeselected();
		}

		private void AdjustFeedbackView() {
			var feedbackView = feedback.view.GetComponent<FeedbackView>();
			feedbackView.SetScreenshot(ref this.screenshot);
			feedbackView.closeCallback = () => CloseCanvas();
		}
		
		private void SetUserAgreementIndicator() {
			// The marker shows only for an optional agreement whose terms or privacy policy
			// changed. A missing agreement hides it.
			var updated = userModel.userAgreement != null && !userModel.userAgreement.IsMandatory && (userModel.userAgreement.tosUpdated || userModel.userAgreement.ppUpdated);
			userAgreementIndicator.SetActive(updated);
		}

		private void OpenInitialTab(HelpTabType tab) {
			// Any value other than FAQ, including unknown ones, opens the feedback tab.
			switch (tab) {
				case HelpTabType.FAQ:
					FAQButtonPressed();
					break;
				case HelpTabType.Feedback:
				default:
					FeedbackButtonPressed();
					break;
			}
		}

		public bool IsVisible() {
			return this.canvas.enabled;
		}
	}

}
