/*
 * Shows friend-request notifications one at a time in a panel that slides in, counts down and
 * slides out, queuing any that arrive meanwhile. ShowNotification fills either the
 * incoming-request layout with accept and reject buttons, or the reply layout with an accepted or
 * rejected message and an optional brag button. Present then slides the panel in and starts a
 * countdown. A button press or the end of the countdown calls Hide, which slides the panel out and
 * presents the next queued notification. The button handlers stop the countdown before hiding, so
 * the automatic reject cannot follow a reply the user already sent.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using net.fendenor.gaminglib.util;
using System.Collections;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	public class FriendshipNotificationView : strange.extensions.mediation.impl.View
	{
		public enum ViewType
		{
			IncomingFriendship = 0,
			SentFriendshipResponse = 1
		}

		public Button bragButton;

		public TextMeshProUGUI greenButtonText;
		public TextMeshProUGUI redButtonText;
		public TextMeshProUGUI infoText;
		public TextMeshProUGUI centeredInfoText;

		public GameObject requestComponents;
		public GameObject replyComponents;

		public RawImage userImage;
		public TextMeshProUGUI levelText;

		/// <summary>
		/// Resting height and x position, captured in Awake; the slide moves the panel between a y
		/// offset of this height and zero and keeps x fixed.
		/// </summary>
		private float height;
		private float xPosition;

		private RectTransform rectTransform;

		private bool isOpen;

		private FriendshipNotificationModel currentNotification;
		private Queue<FriendshipNotificationModel> notifications = new Queue<FriendshipNotificationModel>();

		private IEnumerator countdownCoroutine;

		/// <summary>
		/// Set by both layout methods before Present runs; the reply buttons, the brag share and
		/// the automatic reject all read its uid.
		/// </summary>
		private User requestingUser;

		[Inject]
		public IncomingFriendshipReplyRequestSignal incomingFriendshipReplyRequestSignal { get; set; }

		[Inject]
		public ICoroutineRunner coroutineRunner { get; set; }

		[Inject]
		public UserModel userModel { get; set; }

		[Inject]
		public ShareHelper shareHelper { get; set; }

		[Inject]
		public PictureUtil pictureUtil { get; set; }

		protected override void Awake()
		{
			base.Awake();
			rectTransform = gameObject.transform as RectTransform;
			height = rectTransform.sizeDelta.y;
			xPosition = rectTransform.anchoredPosition.x;
		}

		public void CloseButtonPressed()
		{
			StopCountdown();
			Hide();
		}

		public void RedButtonPressed()
		{
			//Reject buttons sends uidString and 0
			StopCountdown();
			incomingFriendshipReplyRequestSignal.Dispatch(requestingUser.uid.ToString(), 0);
			Hide();
		}

		public void GreenButtonPressed()
		{
			//Accept button sends uidString and 1
			StopCountdown();
			incomingFriendshipReplyRequestSignal.Dispatch(requestingUser.uid.ToString(), 1);
			Hide();
		}

		public void BragButtonPressed()
		{
			shareHelper.ShareAddFriend(requestingUser.uid.ToString(), requestingUser.name);
			Hide();
		}

		public void ShowNotification(FriendshipNotificationModel notification)
		{
			// isOpen is set when a notification starts and cleared only after the slide-out ends,
			// so anything arriving in between waits here until Hide dequeues it.
			if (isOpen == true)
			{
				notifications.Enqueue(notification);
				return;
			}

			isOpen = true;
			currentNotification = notification;

			if (notification.viewType == ViewType.IncomingFriendship)
			{
				SetForReceivedRequest(notification.user);
			}
			else
			{
				SetForSentRequestReply(notification.user, notification.accepted);
			}

			Present();
		}

		private void SetForReceivedRequest(User user)
		{
			requestComponents.SetActive(true);
			replyComponents.SetActive(false);

			infoText.text = string.Format("{0} WANTS TO BE YOUR GAME FRIENDS?", user.name);
			levelText.text = user.level.ToString();

			pictureUtil.RequestUserIdProfilePicture(user.uid, userImage, false, false);

			requestingUser = user;
		}

		private void SetForSentRequestReply(User user, bool accepted)
		{
			requestComponents.SetActive(false);
			replyComponents.SetActive(true);

			if (accepted)
			{
				centeredInfoText.text = string.Format("CONGRATULATIONS!\nYOU AND {0} ARE GAME FRIENDS NOW! YOU CAN ASK & SHARE FREE COINS BETWEEN EACH OTHER.", user.name);
			}
			else
			{
				centeredInfoText.text = string.Format("SORRY... {0} REJECTED YOUR FRIEND REQUEST.", user.name);
			}

			//You can't share if you are guest
			bool showBrag = accepted && userModel.user.IsGuest == false;
			bragButton.gameObject.SetActive(showBrag);

			requestingUser = user;
		}

		private void Present()
		{
			// Activates the panel and makes it the last sibling so it draws over its siblings,
			// slides it in, and starts the countdown only once the slide has finished.
			CoroutineChain.StartChain(coroutineRunner)
				.Add(() =>
				{
					gameObject.SetActive(true);
					gameObject.transform.SetAsLastSibling();
				})
				.Add(ToggleAnimation(true))
				.Add(() =>
				{
					if (currentNotification.viewType == ViewType.IncomingFriendship)
					{
						Action action = () => {
							incomingFriendshipReplyRequestSignal.Dispatch(requestingUser.uid.ToString(), 0);
						};
						// An incoming request gets 9 seconds and is then rejected automatically
						// with a 0 reply; a reply view simply closes after 10 seconds.
						countdownCoroutine = Countdown(9, action);
					}
					else
					{
						countdownCoroutine = Countdown(10, null);
					}
					StartCoroutine(countdownCoroutine);
				})
				.Start();
		}

		private void Hide()
		{
			// Prevents a second slide-out, for example when the countdown ends after the user has
			// already closed the panel.
			if(isOpen == false || gameObject.activeInHierarchy == false)
				return;

			CoroutineChain.StartChain(coroutineRunner)
				.Add(ToggleAnimation(false))
				.Add(() =>
				{
					gameObject.SetActive(false);
				})
				.Add(() =>
				{
					// By this point the slide-out has set isOpen to false, so ShowNotification
					// presents the dequeued item instead of queuing it again.
					if(notifications.Count > 0)
					{
						var notification = notifications.Dequeue();
						ShowNotification(notification);
					}
				})
				.Start();
		}

		private IEnumerator ToggleAnimation(bool opening)
		{
			float currentDuration = 0f;
			float duration = 0.3f;

			// Example: when opening, a currentDuration of 0.15 gives a timeRatio of 0.5 and a y of
			// height*0.5. Closing reverses the ratio, moving from 0 towards height. The assignment
			// after the loop snaps the panel exactly to its end position, because frame times
			// rarely land on 0.3.
			while(currentDuration <= duration)
			{
				float timeRatio = currentDuration / duration;
				timeRatio 		= opening ? timeRatio : 1f - timeRatio;

				rectTransform.anchoredPosition = new Vector2(xPosition, height * (1f - timeRatio));

				currentDuration += Time.deltaTime;

				yield return null;
			}

			rectTransform.anchoredPosition = new Vector2(xPosition, height * (1f - (opening? 1f : 0f)));
			// Opening is already marked in ShowNotification, so a notification arriving during the
			// opening slide is queued; closing is marked only after the animation finishes.
			isOpen = opening;
		}

		private IEnumerator Countdown(int remainingDuration, Action completionAction)
		{
			while(remainingDuration > 0)
			{
				// The label updates only while the reject text is visible, which is the incoming
				// layout. Starting at 9 it shows "9 REJECT", then "8 REJECT" a second later, down
				// to "1 REJECT".
				if(redButtonText.gameObject.activeInHierarchy)
				{
					redButtonText.text = string.Format("{0} REJECT", remainingDuration);
				}

				yield return new WaitForSeconds(1f);

				--remainingDuration;
			}

			if (completionAction != null)
			{
				completionAction();
				completionAction = null;
			}

			Hide();
			StopCountdown();
		}

		private void StopCountdown()
		{
			if(countdownCoroutine != null)
			{
				StopCoroutine(countdownCoroutine);
				countdownCoroutine = null;
			}
		}
	}
}
