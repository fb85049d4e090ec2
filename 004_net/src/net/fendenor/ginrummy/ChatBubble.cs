/*
 * Shows incoming chat text and emoticons for one side of the table in a fading speech bubble, and
 * queues messages so they play one after another. Signal handlers keep only messages for this
 * bubble's side and only when the current scene or game-start popup allows this bubble, then
 * enqueue them. Long text is cut into word-boundary chunks. A message is dequeued only when no
 * tween is running on the canvas group, and each fade-out's completion calls CheckChatQueue again,
 * so the queue drains in order while ChatBubbleToggleSignal reports each shown bubble and the
 * empty queue.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using TMPro;
using System;
using System.Collections.Generic;

namespace net.fendenor.ginrummy
{
	[RequireComponent(typeof(CanvasGroup))]
	public class ChatBubble : View {
		private const string BUBBLE_TAG = "ChatBubble";

		private const int BUBBLE_CHAR_LIMIT = 40;

		private const float CHAT_BALLOON_TIMEOUT = 3.0f;

		private const float EMOJI_BALLOON_TIMEOUT = 4.5f;

		private const float SHOW_ANIMATION_DURATION = 0.5f;

		[SerializeField]
		public Image emoticon;

		[SerializeField]
		public bool isOpponent;

		[SerializeField]
		public bool isInMeldScene;

		[SerializeField]
		private bool isGameStartPopupBubble;

		public GameObject emoticonBubble;
		public GameObject textBubble;

		public TextMeshProUGUI chatText;

		private CanvasGroup canvasGroup;

		private RectTransform rect;

		[Inject]
		public DisplayEmoticonChatSignal DisplayEmoticonChatSignal {
			get;
			set;
		}

		[Inject]
		public DisplayTextChatSignal DisplayTextChatSignal {
			get;
			set;
		}

		[Inject]
		public OpponentReadyTextChatSignal OpponentReadyTextChatSignal {
			get;
			set;
		}

		[Inject]
		public IPopupManager PopupManager {
			get;
			set;
		}

		[Inject]
		public ChatBubbleToggleSignal ChatBubbleToggleSignal {
			get;
			set;
		}

		private Queue<ChatMessage> chatQueue;

		private Queue<ChatMessage> ChatQueue {
			get {
				return chatQueue ?? (chatQueue = new Queue<ChatMessage>());
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
			canvasGroup = GetComponent<CanvasGroup> ();
			rect = GetComponent<RectTransform> ();

			// The tag lets the static ResetChatQueues find every bubble through
			// FindGameObjectsWithTag; alpha 0 makes each bubble start hidden.
			tag = BUBBLE_TAG;
			canvasGroup.alpha = 0;
		}

		protected override void OnEnable ()
		{
			Start ();

			// Listeners are added on each enable and removed in OnDisable, so every enable/disable
			// pair leaves no extra subscription behind.
			DisplayEmoticonChatSignal.AddListener (OnEmoticonChatSignal);
			DisplayTextChatSignal.AddListener (OnTextChatSignal);
			OpponentReadyTextChatSignal.AddListener (OnOpponentReadyTextChatSignal);
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			DisplayEmoticonChatSignal.RemoveListener(OnEmoticonChatSignal);
			DisplayTextChatSignal.RemoveListener(OnTextChatSignal);
			OpponentReadyTextChatSignal.RemoveListener(OnOpponentReadyTextChatSignal);

			// Clearing the queue here means a re-enabled bubble never replays messages that
			// arrived before it was disabled.
			Reset();
		}

		private void OnTextChatSignal(bool fromOpponent, string message) {
			if(isOpponent != fromOpponent) {
				return;
			}

			if(CanShowChatMessage()) {
				ShowChatBalloon(message);
			}
		}

		private void OnOpponentReadyTextChatSignal(string message) {
			if(isOpponent == false) {
				return;
			}

			if(CanShowOpponentReadyChatMessage()) {
				ShowChatBalloon(message);
			}
		}

		private void OnEmoticonChatSignal(bool fromOpponent, Sprite sprite) {
			if(isOpponent != fromOpponent) {
				return;
			}

			if(CanShowChatMessage()) {
				ShowEmoticon(sprite);
			}
		}

		/// <summary>
		/// While a game-start popup is open, only popup bubbles may show; otherwise popup bubbles
		/// never show. A normal bubble then needs the top scene to match its placement: meld
		/// bubbles in a meld scene, others in a game scene (&amp;&amp; binds tighter than ||).
		/// </summary>
		private bool CanShowChatMessage() {
			if(this.PopupManager.GetActiveGameStartPopup() != null) {
				return isGameStartPopupBubble;
			}

			if(isGameStartPopupBubble) {
				return false;
			}

			var canShow = isInMeldScene && GinCamera.GetTopScene().IsMeld() || isInMeldScene == false && GinCamera.GetTopScene().IsGame();
			return canShow;
		}

		/// <summary>
		/// Opponent-ready messages appear only in a popup bubble, and only while the game-start
		/// popup is active.
		/// </summary>
		private bool CanShowOpponentReadyChatMessage() {
			if(this.PopupManager.GetActiveGameStartPopup() != null) {
				return isGameStartPopupBubble;
			}

			return false;
		}

		private void ShowEmoticon(Sprite sprite) {
			ChatQueue.Enqueue(new ChatMessage(){ emoticon = sprite });

			// If a fade is still running, the message just waits in the queue; the running
			// fade-out's OnComplete dequeues it later.
			if(DOTween.IsTweening(canvasGroup) == false) {
				CheckChatQueue();
			}
		}

		private void ShowChatBalloon(string text) {
			SplitAndQueueChatText(text);

			if(DOTween.IsTweening(canvasGroup) == false) {
				CheckChatQueue();
			}
		}

		private void Show(Sprite sprite) {
			emoticon.sprite = sprite;
			emoticonBubble.gameObject.SetActive(true);
			textBubble.gameObject.SetActive(false);

			ShowBubble(EMOJI_BALLOON_TIMEOUT);
		}

		private void Show(string text) {
			emoticonBubble.gameObject.SetActive(false);
			textBubble.gameObject.SetActive(true);

			ShowBubble(CHAT_BALLOON_TIMEOUT);

			// Only text bubbles get this pop-in scale; emoticon bubbles just fade.
			ScaleBubble();
			chatText.text = text;
		}

		private void ShowBubble(float duration) {
			// Both fades start at once: the fade-in takes 0.5 s, and the fade-out waits the given
			// duration before its own 0.5 s. A text bubble is therefore fully out about 3.5 s
			// after showing (emoticon 5 s), and the completion chains the next message.
			canvasGroup.DOFade(1f, SHOW_ANIMATION_DURATION);
			canvasGroup.DOFade(0f, SHOW_ANIMATION_DURATION).SetDelay(duration).OnComplete(CheckChatQueue);
		}

		public void CheckChatQueue () {
			// An empty queue, or a null entry (possible through AppendToQueue), reports the bubble
			// hidden and ends the chain.
			if(ChatQueue.Count == 0) {
				ChatBubbleToggleSignal.Dispatch(isOpponent, false);
				return;
			}

			ChatMessage nextMsg = ChatQueue.Dequeue();

			if(nextMsg == null) {
				ChatBubbleToggleSignal.Dispatch(isOpponent, false);
				return;
			}

			// A message with an emoticon is shown as an emoticon even if it also has text.
			if(nextMsg.emoticon != null) {
				Show(nextMsg.emoticon);
			} else {
				Show(nextMsg.text);
			}

			ChatBubbleToggleSignal.Dispatch(isOpponent, true);
		}

		private void ScaleBubble() {
			Vector3 initialScale = rect.localScale;
			rect.localScale = new Vector3(0, 0, 1);
			Vector3 finalScale = initialScale;
			rect.DOScale(finalScale, SHOW_ANIMATION_DURATION).SetEase(Ease.OutBack);
		}

		/// <summary>
		/// Example: six 9-letter words joined by single spaces make 59 chars; the first chunk is 50
		/// chars (five words and a space), and the 9-char rest loops once more as a final chunk.
		/// Chunks can pass 40 characters because they include the word that crosses the limit, and
		/// text of 40 characters or fewer is queued whole.
		/// </summary>
		private void SplitAndQueueChatText(string text) {
			if (text.Length > BUBBLE_CHAR_LIMIT) {
				bool done = false;

				while (!done) {
					string[] words = text.Split(' ');
					int totalTextLength = text.Length;
					// When no word crosses the limit, GetNextWordIndex returns length + 1, so
					// Math.Min clamps to the full remaining text and the loop ends.
					int lengthOfNextCharacterChunk = Math.Min(GetNextWordIndex(words), totalTextLength);
					ChatQueue.Enqueue(new ChatMessage(){ text = text.Substring(0, lengthOfNextCharacterChunk)} );

					if(lengthOfNextCharacterChunk >= totalTextLength) {
						done = true;
					} else {
						text = text.Substring(lengthOfNextCharacterChunk);
					}
				}
			} else {
				ChatQueue.Enqueue(new ChatMessage(){ text = text} );
			}
		}

		/// <summary>
		/// Adds each word's length plus one separator, so empty words from repeated spaces still
		/// count their space. It stops right after the word that takes the total past 40; e.g.
		/// 9-letter words give 10, 20, 30, 40, 50 and return 50.
		/// </summary>
		private int GetNextWordIndex(string[] words) {
			int index = 0;

			foreach(var word in words) {
				index += word.Length + 1;

				if(index > ChatBubble.BUBBLE_CHAR_LIMIT) {
					break;
				}
			}

			return index;
		}

		/// <summary>
		/// Drains the queue in order into an array and empties it. A sender and AppendToQueue can
		/// use this to move pending messages between bubbles.
		/// </summary>
		public ChatMessage[] GetRemainingMessages() {
			ChatMessage[] messages = new ChatMessage[ChatQueue.Count];

			int i = 0;
			foreach(ChatMessage msg in ChatQueue) {
				messages[i++] = msg;
			}

			ChatQueue.Clear();

			return messages;
		}

		/// <summary>
		/// Only enqueues; nothing is displayed until CheckChatQueue runs, directly or from a later
		/// fade-out.
		/// </summary>
		public void AppendToQueue(ChatMessage[] messages) {
			foreach(ChatMessage message in messages) {
				ChatQueue.Enqueue(message);
			}
		}

		public void Reset () {
			ChatQueue.Clear();
			canvasGroup.alpha = 0;
			canvasGroup.DOComplete();
			rect.DOComplete();
		}

		public static void ResetChatQueues() {
			// FindGameObjectsWithTag returns only active objects, so inactive bubbles are not
			// reset here.
			GameObject[] chatBalloons = GameObject.FindGameObjectsWithTag(ChatBubble.BUBBLE_TAG);
			Array.ForEach(chatBalloons, bubbleGo => {
				ChatBubble bubble = bubbleGo.GetComponent<ChatBubble>();
				if(bubble != null) {
					bubble.Reset();
				}
			});
		}

		public static void DestroyExistingAnimatedEmoticon() {
			// FindWithTag returns a single object, so only one tagged emoticon is destroyed per
			// call.
			GameObject animatedEmoticon = GameObject.FindWithTag("AnimatedEmoticon");
			if(animatedEmoticon != null) {
				GameObject.Destroy(animatedEmoticon);
			}
		}

		/// <summary>
		/// Carries either a text chunk or an emoticon sprite for the queue.
		/// </summary>
		public class ChatMessage {
			public string text;
			public Sprite emoticon;
		}
	}
}
