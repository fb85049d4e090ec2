/*
 * Signals drive the tab. The model becoming available reloads the thread list, content for the
 * selected thread reloads the message list, a pushed message can replace the mock thread and
 * refreshes both lists, and a friend picked from the notice starts a mock thread. selectedThread
 * is the state shared by these handlers and by the scroller callbacks that count and build message
 * cells. Listeners are added in Awake and removed in OnDestroy, so they live exactly as long as
 * the view.
 */
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// The inbox tab of private messages: the threads with friends on one list, the selected
    /// thread's messages on another, and the footer that replies to it. Its badge shows the number
    /// of unread messages.
    /// </summary>
    public class MessageTab : TabView, IEnhancedScrollerDelegate
    {
        [SerializeField]
        private TextMeshProUGUI itemCount;

        [SerializeField]
        private EnhancedScroller threadScroller;

        [SerializeField]
        private MessageFriendCell threadCellPrefab;

        [SerializeField]
        private EnhancedScroller messageScroller;

        [SerializeField]
        private MessageCell messageCellPrefab;

        [SerializeField]
        private MessageFooterView footer;

        [SerializeField]
        private MessageDataNotification noMessageNotification;

        [Inject]
        public InboxMessageModel InboxMessageModel { get; set; }
        [Inject]
        public INetworkService NetworkService { get; set; }
        [Inject]
        public PictureUtil PictureUtil { get; set; }
        [Inject]
        public InboxMessageThreadSelectedSignal InboxMessageThreadSelectedSignal { get; set; }
        [Inject]
        public InboxMessageModelAvailableSignal InboxMessageModelAvailableSignal { get; set; }
        [Inject]
        public InboxMessageThreadContentAvailableSignal InboxMessageThreadContentAvailableSignal { get; set; }
        [Inject]
        public InboxMessageReceiveSignal InboxMessageReceiveSignal { get; set; }
        [Inject]
        public InboxMessageStartNewThreadSignal InboxMessageStartNewThreadSignal { get; set; }

        private int unreadCount;

        private InboxMessageThread selectedThread;

        protected override void Awake()
        {
            base.Awake();
            // One delegate serves both scrollers, and each handler below branches on which
            // scroller is asking.
            threadScroller.Delegate = this;
            messageScroller.Delegate = this;
            InboxMessageModelAvailableSignal.AddListener(ReloadThreads);
            InboxMessageThreadContentAvailableSignal.AddListener(OnThreadContentAvailable);
            InboxMessageReceiveSignal.AddListener(OnMessageReceived);
            InboxMessageStartNewThreadSignal.AddListener(StartNewThread);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            InboxMessageModelAvailableSignal.RemoveListener(ReloadThreads);
            InboxMessageThreadContentAvailableSignal.RemoveListener(OnThreadContentAvailable);
            InboxMessageReceiveSignal.RemoveListener(OnMessageReceived);
            InboxMessageStartNewThreadSignal.RemoveListener(StartNewThread);
        }

        public void UpdateTabCount(int unreadCount)
        {
            // Kept so that HasData can answer from it without reading the model.
            this.unreadCount = unreadCount;
            itemCount.text = unreadCount.ToString();
            // The badge is hidden while nothing is unread.
            itemCount.transform.parent.gameObject.SetActive(unreadCount > 0);
        }

        protected override void OnActive()
        {
            footer.OnActive();
            // Every activation reloads the thread list, so the no-thread notice matches the model
            // at that moment.
            ReloadThreads();
        }

        protected override void OnDeactive()
        {
            footer.OnDeactive();
        }

        public override bool HasData()
        {
            return unreadCount > 0;
        }

        /// <summary>
        /// The history is asked for at the first selection of a thread whose messages are not
        /// loaded; later messages come with their pushes. Unread messages are marked read.
        /// </summary>
        private void SelectThread(InboxMessageThread thread)
        {
            // Threads are compared by reference: the thread already selected, or one whose
            // messages are loaded, is not requested again.
            if (thread != selectedThread && thread.sortedMessages.Count == 0)
            {
                NetworkService.Send(new InboxMessageThreadContentRequest(thread.threadId));
            }
            if (thread.unreadCount > 0)
            {
                NetworkService.Send(new InboxMessageReadRequest { threadId = thread.threadId });
                // Cleared locally right after sending, without waiting for a reply, so a second
                // selection sends no second read request.
                thread.unreadCount = 0;
            }
            selectedThread = thread;
            // Dispatched only after selectedThread is set, so listeners that call back into this
            // tab see the new selection.
            InboxMessageThreadSelectedSignal.Dispatch(thread.threadId);
            messageScroller.ReloadData();
        }

        private void OnThreadContentAvailable(long threadId)
        {
            // Content for any other thread is ignored here; it shows later because SelectThread
            // reloads the message list.
            if (selectedThread != null && selectedThread.threadId == threadId)
            {
                messageScroller.ReloadData();
            }
        }

        /// <summary>
        /// With no thread yet (and none being started), the footer has nothing to send to and the
        /// notice offers the friends to start one with.
        /// </summary>
        private void ReloadThreads()
        {
            threadScroller.ReloadData();
            // The Available check keeps an unloaded model's empty list from counting as no
            // threads.
            bool noThread = InboxMessageModel.Available && InboxMessageModel.sortedThreads.Count == 0 && InboxMessageModel.mockThread == null;
            noMessageNotification.gameObject.SetActive(noThread);
            if (noThread)
            {
                // The reserved id tells listeners there is no thread to reply to.
                InboxMessageThreadSelectedSignal.Dispatch(InboxMessageModel.NO_MESSAGE_THREAD_ID);
                noMessageNotification.UpdateData();
            }
        }

        /// <summary>
        /// A friend picked from the notice's list gets the mock thread until the first message
        /// makes the real one.
        /// </summary>
        private void StartNewThread(Friend friend)
        {
            // Any earlier mock thread is replaced, and while one exists ReloadThreads keeps the
            // notice hidden.
            InboxMessageModel.mockThread = new InboxMessageThread(friend);
            selectedThread = InboxMessageModel.mockThread;
            noMessageNotification.gameObject.SetActive(false);
            InboxMessageThreadSelectedSignal.Dispatch(InboxMessageModel.MOCK_THREAD_ID);
            messageScroller.ReloadData();
        }

        private void OnMessageReceived(InboxMessageThread thread, InboxMessage message)
        {
            // Matches only when the mock thread is selected and the message comes from the same
            // friend, compared by uid, as the one passed to StartNewThread.
            if (selectedThread != null && selectedThread.threadId == InboxMessageModel.MOCK_THREAD_ID && thread.friend != null && thread.friend.uid == selectedThread.friend.uid)
            {
                // The first message's thread takes the mock thread's place.
                InboxMessageModel.mockThread = null;
                // SelectThread also asks for history if the real thread has none and marks its
                // unread messages read.
                SelectThread(thread);
            }
            ReloadThreads();
            // A message for any thread other than the selected one only refreshes the thread list.
            if (thread == selectedThread)
            {
                messageScroller.ReloadData();
            }
        }

        #region EnhancedScroller Handlers
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            if (scroller == threadScroller)
            {
                // The count stays zero until the model is available, so sortedThreads is not read
                // before it loads.
                return InboxMessageModel.Available ? InboxMessageModel.sortedThreads.Count : 0;
            }
            // Any scroller other than the thread scroller is the message scroller, which is empty
            // while no thread is selected.
            return selectedThread == null ? 0 : selectedThread.sortedMessages.Count;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            // Every row of a list takes its prefab's height, so rows of different text lengths get
            // the same size.
            EnhancedScrollerCellView prefab = scroller == threadScroller ? (EnhancedScrollerCellView)threadCellPrefab : messageCellPrefab;
            return prefab.GetComponent<RectTransform>().rect.height;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            if (scroller == threadScroller)
            {
                var thread = InboxMessageModel.sortedThreads[dataIndex];
                var threadCell = scroller.GetCellView(threadCellPrefab) as MessageFriendCell;
                // The closure captures this thread object, so a tap selects it even after the
                // model reorders sortedThreads, until the cell is reused.
                threadCell.SetData(() => SelectThread(thread));
                return threadCell;
            }
            var messageCell = scroller.GetCellView(messageCellPrefab) as MessageCell;
            // dataIndex indexes the current selection's sortedMessages, the same list
            // GetNumberOfCells counted.
            messageCell.SetData(selectedThread.sortedMessages[dataIndex], PictureUtil, scroller);
            return messageCell;
        }
        #endregion
    }
}
