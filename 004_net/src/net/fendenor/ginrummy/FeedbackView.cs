/*
 * A feedback form that collects an email, a message and a screenshot, and sends them with the main
 * and purchase logs through the injected feedback helper. Start fills in the email for non-guest
 * users who have one, and keeps the send button disabled until the message has text. Each send
 * disables the button until the helper reports success or failure. On iOS, Update raises the form
 * 90 units while the on-screen keyboard is visible and lowers it when the keyboard hides. Sending
 * casts the image's texture to Texture2D and encodes it as JPEG, so a screenshot texture must be
 * in place first.
 */
using System;
using net.fendenor.ginrummy.util.feedback;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using net.fendenor.gaminglib.build;
using net.fendenor.gaminglib.logger;

namespace net.fendenor.ginrummy {

	public class FeedbackView : View {
		public delegate void CloseCallback();

		[Inject]
		public FeedbackHelper feedbackHelper {
			get;
			set;
		}

		[Inject]
		public IPeakLogger logger {
			get;
			set;
		}

		[Inject]
		public UserModel userModel {
			get;
			set;
		}
		
		[Inject]
		public INotificationManager notificationManager {
			get;
			set;
		}
		
		[Inject(LogFileType.Iap)]
		public IPeakLogger iapLogger {
			get;
			set;
		}

		/// <summary>
		/// Invoked right after a send is started, not when it completes; null is allowed.
		/// </summary>
		public CloseCallback closeCallback;

		public RawImage screenshotImage;
		public InputField emailInputField;
		public InputField messageInputField;
		public Button sendButton;
		public Transform parent;
	
		private Vector3 keyboardNonVisiblePosition;
		private Vector3 keyboardVisiblePosition;
	
		protected override void Start() {
			base.Start();
			messageInputField.onValueChanged.AddListener((a) => OnMessageInputFieldValueChanged());
			
			if (!userModel.user.IsGuest && userModel.user.email != null) {
				emailInputField.text = userModel.user.email;
			}
		
			keyboardNonVisiblePosition = parent.localPosition;
			keyboardVisiblePosition = keyboardNonVisiblePosition + new Vector3(0, 90, 0);
		
			DisableSendButton();
		}

		public void Update() {
			if (!BuildInfo.isIOS()) return;

			// Exact equality means the form only moves between the two stored positions. If
			// anything else moves the parent, neither branch matches and the form stays where it
			// is.
			if (parent.localPosition == keyboardNonVisiblePosition && TouchScreenKeyboard.visible) {
				parent.localPosition = keyboardVisiblePosition;
			} else if (parent.localPosition == keyboardVisiblePosition && !TouchScreenKeyboard.visible) {
				parent.localPosition = keyboardNonVisiblePosition;
			}
		}

		/// <summary>
		/// Only a non-null screenshot is shown. Its alpha is forced to 1 so the image becomes
		/// visible; a null screenshot leaves the image unchanged.
		/// </summary>
		public void SetScreenshot(ref Texture2D screenshot) {
			if (screenshot != null) {
				var color = screenshotImage.color;
				color.a = 1;
				screenshotImage.color = color;
				screenshotImage.texture = screenshot;
			}
		}

		public void SendButtonPressed() {
			sendButton.interactable = false;

			var feedbackRequest = new FeedbackModel.Builder()
				.uid(userModel.user.uid.ToString())
				.email(emailInputField.text)
				.language("en")
				.message(messageInputField.text)
				.log(PrepareLogs())
				.name(userModel.user.name)
				.screenshot(((Texture2D) screenshotImage.texture).EncodeToJPG())
				.autoReport(0)
				.feedbackGroupId(Guid.NewGuid().ToString())
				.build();

			feedbackHelper.SendFeedback(feedbackRequest,
				OnSuccessfullySentFeedback,
				OnFailedToSendFeedback);

			// Clearing a non-empty message fires onValueChanged, which disables the send button
			// again through OnMessageInputFieldValueChanged.
			messageInputField.text = String.Empty;

			if (closeCallback != null) {
				closeCallback();
			}
		}

		/// <summary>
		/// Joins both logs into one string, with the purchase log after a marker line.
		/// </summary>
		private string PrepareLogs() {
			return $"{logger.ReadLogs()}\n--- IAP LOGS ---\n\n{iapLogger.ReadLogs()}";
		}
		
		private void OnSuccessfullySentFeedback() {
			sendButton.interactable = true;
			notificationManager.ShowNotification("We appreciate the time you have taken to let us know what you think and helping improve the game. You will receive a reply in 24 hours.",
				5, Notification.NotificationId.Default);
		}

		/// <summary>
		/// The failure notice appears only outside production builds; in production the user just
		/// gets the button back.
		/// </summary>
		private void OnFailedToSendFeedback(string message, int errorCode) {
			sendButton.interactable = true;
			if (!BuildInfo.isProductionBuild()) {
				notificationManager.ShowNotification("Sorry :( Failed to deliver your feedback.", Notification.defaultTimeout, Notification.NotificationId.Default);
			}
		}

		private void OnMessageInputFieldValueChanged() {
			if (messageInputField.text.Length >= 1) {
				EnableSendButton();
			} else {
				DisableSendButton();
			}
		}

		private void EnableSendButton() {
			sendButton.interactable = true;
		}

		private void DisableSendButton() {
			sendButton.interactable = false;
		}
	}

}
