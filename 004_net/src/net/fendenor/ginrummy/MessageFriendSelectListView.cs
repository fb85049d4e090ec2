/*
 * Friend picker overlay for starting a new conversation, shown as a three-column grid in an
 * EnhancedScroller for which it acts as delegate. Show fades the overlay in, waits in a coroutine
 * while a container tween runs, then loads a copy of the given friends. Typing in the search field
 * switches the grid to a case-insensitive filtered list. Choosing a friend dispatches
 * InboxMessageStartNewThreadSignal and closes the picker, and closing clears both lists, the
 * filter flag and the search text before fading out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.extensions;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
	public class MessageFriendSelectListView : View, IBackButtonHandler, IEnhancedScrollerDelegate
	{
        [SerializeField]
        private InputField searchField;
        [SerializeField]
        private Transform container;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private BackButtonHandler backButtonHandler;
        [SerializeField]
        private EnhancedScroller scroller;
		[SerializeField]
		private MessageFriendSelectListCell messageFriendSelectListCellPrefab;

        /// <summary>
        /// UnfilteredList holds a copy of the friends passed to Show, and FilteredList is rebuilt
        /// from it on each search.
        /// </summary>
        public List<Friend> UnfilteredList { get; private set; }
        public List<Friend> FilteredList { get; private set; }
        public const int ColumnCount = 3;
		public const float ColumnHeight = 160;
        [SerializeField]
        private float scaleDuration = 1f;
        /// <summary>
        /// Chooses which list the scroller reads. Once Filter sets it, it stays true until
        /// ResetDataAndView, even for an empty search, which matches every name.
        /// </summary>
        private bool isFiltered;

        [Inject]
        public ICoroutineRunner CoroutineRunner { get; set; }
        [Inject]
        public IPeakLogger PeakLogger { get; set; }
        [Inject]
        public PictureUtil PictureUtil { get; set; }
        [Inject]
        public InboxMessageStartNewThreadSignal InboxMessageStartNewThreadSignal { get; set; }


        public void OnSearchTextEntered(string value)
        {
            Filter(value);
        }

        public void Show(List<Friend> friendsWithoutThreads)
	    {
		    FadeIn();
            // The scale is reset to one before showing, and ShowScroller waits scaleDuration if a
            // tween is still running on the container.
            container.localScale = GinRummyConstants.VECTOR_ONE;
            CoroutineRunner.startCoroutine(ShowScroller(friendsWithoutThreads));
	    }

        public void Close()
        {
            // Data is cleared before fading out, so reopening starts from an empty, unfiltered
            // list.
            ResetView();
            FadeOut();
        }

        public void HandleBackButton()
        {
            Close();
        }

	    private void FadeIn()
	    {
		    if (canvasGroup == null)
		    {
				return;
		    }

            if (PeakLogger != null)
            {
                PeakLogger.I("Showing MessageFriendSelectListView.");
            }
            canvasGroup.alpha = 1.0f;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
            // Back-button registration is paired with visibility: FadeIn registers and FadeOut
            // unregisters, and both skip it when canvasGroup is missing.
            backButtonHandler.Register(this);
	    }

	    private void FadeOut()
	    {
		    if (canvasGroup == null)
		    {
				return;
		    }

            if (PeakLogger != null)
            {
                PeakLogger.I("Hiding MessageFriendSelectListView.");
            }
            canvasGroup.alpha = 0.0f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            backButtonHandler.Unregister(this);
	    }

        private void ResetView()
        {
            ResetDataAndView();
            searchField.text = string.Empty;
        }

        private IEnumerator ShowScroller(List<Friend> friendsWithoutThreads)
        {
            if (DOTween.IsTweening(container))
            {
                // Waits a fixed scaleDuration rather than until the tween itself ends.
                yield return new WaitForSeconds(scaleDuration);
            }
            if (scroller != null)
            {
                SetScrollerData(friendsWithoutThreads);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            scroller.Delegate = this;
            UnfilteredList = new List<Friend>();
            FilteredList = new List<Friend>();
        }

        public void SetScrollerData(List<Friend> friendsWithoutThreads)
        {
            // ToArray().ToList() makes a separate list, so the Clear in ResetDataAndView does not
            // empty the caller's friendsWithoutThreads.
            UnfilteredList = friendsWithoutThreads.ToArray().ToList();
            ReloadData();
        }

        public void Filter(string filter)
        {
            isFiltered = true;
            FilteredList = UnfilteredList.FindAll(user => user.name.Contains(filter, System.StringComparison.OrdinalIgnoreCase));
            ReloadData();
        }

        public void ResetDataAndView()
        {
            // The lists are created in Awake; before that there is nothing to clear.
            if (UnfilteredList == null || FilteredList == null)
            {
                return;
            }
            UnfilteredList.Clear();
            FilteredList.Clear();
            isFiltered = false;
            ReloadData();
        }

        public void OnCancelPressed()
        {
            Close();
        }

        #region EnhancedScroller Handlers
        public int GetNumberOfCells(EnhancedScroller enhancedScroller)
        {
            var dataSetCount = isFiltered ? FilteredList.Count : UnfilteredList.Count;
			// Each row holds three friends, rounded up: 7 friends give ceil(7 / 3) = 3 rows, and
			// the last row holds one friend.
			return Mathf.CeilToInt(dataSetCount / (float)ColumnCount);
        }

        public float GetCellViewSize(EnhancedScroller enhancedScroller, int dataIndex)
		{
			return ColumnHeight;
		}

        public EnhancedScrollerCellView GetCellView(EnhancedScroller enhancedScroller, int dataIndex, int cellIndex)
		{
            var dataList = isFiltered ? FilteredList : UnfilteredList;
			var count = dataList.Count;
		    var cellView = scroller.GetCellView(messageFriendSelectListCellPrefab) as MessageFriendSelectListCell;
		    if (cellView == null)
		    {
		        return null;
		    }
		    cellView.ResetCell();

			// Row dataIndex covers list indexes dataIndex*3 to dataIndex*3+2. For row 2 of 7
			// friends only index 6 exists, so slots 1 and 2 stay hidden after ResetCell.
			for (var i = 0; i < ColumnCount; i++)
			{
				var subGroupIndex = i;
				var subGroupDataIndex = dataIndex * ColumnCount + subGroupIndex;
				if (count - 1 >= subGroupDataIndex)
				{
					SetProfilePicture(dataList, subGroupDataIndex, cellView, subGroupIndex);
					// The action is set again for each filled slot, always with the same callback.
					cellView.SetAction(f=> FriendSelected(f));
					// The list index, not the row index, is passed as the colour index, so colours
					// vary from slot to slot.
					cellView.UpdateCell(dataList[subGroupDataIndex], subGroupIndex, subGroupDataIndex);

				}
			}

	        return cellView;
        }
	    #endregion

	    private void FriendSelected(Friend friend)
        {
            // The signal is dispatched before Close clears the lists and fades the overlay out.
            InboxMessageStartNewThreadSignal.Dispatch(friend);
            Close();
        }

        private void ReloadData()
        {
			scroller.ReloadData();
            scroller.ScrollPosition = 1; // If something else is not changing scroller's scroll position, scroller will be always reset to top.
        }

        private void SetProfilePicture(List<Friend> dataList, int subGroupDataIndex, MessageFriendSelectListCell view, int subGroupIndex)
		{
			PictureUtil.RequestUserIdProfilePicture(dataList[subGroupDataIndex].uid, view.playerImages[subGroupIndex]);
		}
	}
}
