using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class FriendsTab : View, IEnhancedScrollerDelegate
    {
        [Inject] public PictureUtil pictureUtil { get; set; }   
        [Inject] public SendJoinFriendRequestSignal sendJoinFriendRequestSignal { get; set; } 
        [Inject] public InboxHelper inboxHelper { get; set; }
        [Inject] public UserModel userModel { get; set; }
        [Inject] public FacebookHelper facebookHelper { get; set; }
        [Inject] public IAudioManager audioManager { get; set; }

        public EnhancedScroller scroller;
        public FriendCell friendCellPrefab;

        public FriendTabType tabType;

        List<Friend> users;
        private float cellWidth;

        /// <summary>
        /// Swaps the data without rebuilding the cells. Only visible cells are refreshed, so the
        /// list length is expected to stay the same.
        /// </summary>
        public void ReloadData(List<Friend> friends)
        {
            users = friends;
            scroller.RefreshActiveCellViews();
        }

        public void SetUsers(FriendTabType tabType, List<Friend> users)
        {
            this.tabType = tabType;
            this.users = users;

            // The prefab's width is used as the size of every cell.
            cellWidth = friendCellPrefab.GetComponent<RectTransform>().rect.size.x;
            scroller.Delegate = this;
            // An empty or null list skips the reload. Jumping to the end and then back to the
            // start forces the scroller to lay out its cells from the start.
            if (this.users != null && this.users.Count > 0)
            {
                scroller.ReloadData();
                scroller.ScrollPosition = 1f;
                scroller.ScrollPosition = 0f;
            }
        }
        
        public void OnFriendCellButtonClicked(long uid, BottomTabButtonActionType buttonType)
        {
            // The send-coins action has its own sound effect; every other action uses the generic
            // click sound.
            audioManager.PlaySfx(buttonType == BottomTabButtonActionType.SendChips ? "Friend List Send Chips" : "Button click");
            switch (buttonType)
            {
                case BottomTabButtonActionType.Join:
                    sendJoinFriendRequestSignal.Dispatch(uid);
                    break;

                case BottomTabButtonActionType.SendChips:
                    inboxHelper.SendCoinsRequest(HandleSendCoinsResponse, new string[] { uid.ToString() });
                    break;

                case BottomTabButtonActionType.Invite:
                    facebookHelper.SendInviteRequest();
                    break;

                default:
                    break;
            }
        }

        void HandleSendCoinsResponse(SendCoinsResponse response, string[] uids)
        {
            // The send button is already hidden when the request is sent. On failure the cells are
            // refreshed, so the button can appear again.
            if (!response.success)
            {
                scroller.RefreshActiveCellViews();
            }
        }

        #region EnhancedScroller Handlers

        /// <summary>
        /// This tells the scroller the number of cells that should have room allocated. This should be the length of your data array.
        /// </summary>
        /// <param name="scroller">The scroller that is requesting the data size</param>
        /// <returns>The number of cells</returns>
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return users != null ? users.Count : 0;
        }

        /// <summary>
        /// This tells the scroller what the size of a given cell will be. Cells can be any size and do not have
        /// to be uniform. For vertical scrollers the cell size will be the height. For horizontal scrollers the
        /// cell size will be the width.
        /// </summary>
        /// <param name="scroller">The scroller requesting the cell size</param>
        /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
        /// <returns>The size of the cell</returns>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return cellWidth;
        }

        /// <summary>
        /// Gets the cell to be displayed. You can have numerous cell types, allowing variety in your list.
        /// Some examples of this would be headers, footers, and other grouping cells.
        /// </summary>
        /// <param name="scroller">The scroller requesting the cell</param>
        /// <param name="dataIndex">The index of the data that the scroller is requesting</param>
        /// <param name="cellIndex">The index of the list. This will likely be different from the dataIndex if the scroller is looping</param>
        /// <returns>The cell to display</returns>
        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            FriendCell cellView = scroller.GetCellView(friendCellPrefab) as FriendCell;
            // The cell is named after its data index, so a recycled cell is renamed every time it
            // is reused.
            cellView.gameObject.name = "FriendCell_" + dataIndex;
            Friend user = users[dataIndex];

            cellView.unsendableFriends = userModel.unsendableFriends;
            cellView.UpdateCell(tabType, user, dataIndex,userModel.user.uid);
            cellView.onButtonClicked = OnFriendCellButtonClicked;
            // The previous picture is cleared before a new one is requested, so a recycled cell
            // does not briefly show the wrong face.
            cellView.Reset(pictureUtil);
            
            // Invitable users have no uid-based picture, so their picture is loaded from a URL
            // instead.
            if (user.IsInvitable)
            {
                pictureUtil.RequestUrlPicture(user.pictureURL, cellView.profileImage);
            }
            else
            {
                pictureUtil.RequestUserIdProfilePicture(user.uid, cellView.profileImage);
            }

            return cellView;
        }

        #endregion
    }
}
