/*
 * Message input bar for the selected conversation, subscribed to the thread-selected signal
 * between OnActive and OnDeactive. On deactivation it stores unsent text in the model as an
 * incomplete message for the current thread. It restores that draft when the same thread is
 * selected again. Non-empty text is sent to the server as a request addressed to the thread's
 * friend.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using Wellezo.GinRummyPlus.Analytics;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class MessageFooterView : View
    {
        [SerializeField]
        private InputField inputField;
        [SerializeField]
        private Button button;

        [Inject]
        public InboxMessageModel InboxMessageModel { get; set; }
        [Inject]
        public InboxMessageThreadSelectedSignal InboxMessageThreadSelectedSignal { get; set; }
        [Inject]
        public INetworkService NetworkService { get; set; }
        [Inject]
        public InboxAnalytics InboxAnalytics { get; set; }

        private InboxMessageThread selectedThread;
        /// <summary>
        /// Starts as NOT_IDENTIFIED_THREAD_ID, so the first selection of any other id counts as a
        /// change of thread.
        /// </summary>
        private long selectedThreadId = InboxMessageModel.NOT_IDENTIFIED_THREAD_ID;

        public void OnActive()
        {
            InboxMessageThreadSelectedSignal.AddListener(InboxMessageThreadSelected);
        }

        public void OnDeactive()
        {
            InboxMessageThreadSelectedSignal.RemoveListener(InboxMessageThreadSelected);
            // Only non-empty text is saved, so an empty field leaves any earlier draft in the
            // model as it is.
            if (!string.IsNullOrEmpty(inputField.text))
            {
                this.InboxMessageModel.incompleteMessage = new IncompleteInboxMessage{message = inputField.text, threadId = selectedThreadId};
            }
        }

        public void InboxMessageThreadSelected(long threadId)
        {
            selectedThread = InboxMessageModel.GetThreadById(threadId);

            // Visibility is updated on every selection, but the text below changes only when the
            // id differs from the last one; reselecting the same thread keeps whatever is typed.
            var isVisible = threadId != InboxMessageModel.NO_MESSAGE_THREAD_ID;
            inputField.gameObject.SetActive(isVisible);
            button.gameObject.SetActive(isVisible);
            if(threadId != selectedThreadId)
            {
                selectedThreadId = threadId;
                // A draft is consumed once: it is restored only for its own thread and then
                // cleared. Selecting any other thread empties the field and leaves the draft for
                // later.
                if(InboxMessageModel.incompleteMessage != null && InboxMessageModel.incompleteMessage.threadId == selectedThreadId)
                {
                    inputField.text = InboxMessageModel.incompleteMessage.message;
                    InboxMessageModel.incompleteMessage = null;
                }
                else
                {
                    inputField.text = string.Empty;
                }
            }
        }

        public void OnSendButtonPressed()
        {
            if(inputField.text.Length <= 0) return;
            // The recipient comes from the last selected thread. The field is cleared right after
            // sending, and no message is added to the thread here.
            var request = new InboxMessageSendRequest {toUid = selectedThread.friend.uid, text = inputField.text};
            NetworkService.Send(request);
            inputField.text = string.Empty;
            InboxAnalytics.SendInboxSendMessageEvent();

        }
    }
}
