/*
 * Bottom panel showing the user's friend list in a FriendsTab, with a loading overlay until
 * friends have been received and a placeholder shown by SetFriendsLeaderboardEmptyContent.
 * UpdateFriends reacts to a single friend change by choosing between a data reload and a full
 * reset through SetUsers. The choice depends on whether the panel is visible and whether the
 * friend's cell is currently active under the scroller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class FriendsPanelController : AbstractBottomPanel
    {
        public enum FriendStatusChange
        {
            Removed,
            Added,
            Updated
        }

        [SerializeField] private LeaderboardGuestPlaceholder guestPlaceholder;
        [SerializeField] private FriendsTab content;
        [SerializeField] private GameObject loadingPanel;

        /// <summary>
        /// While hidden, any change fully resets the list since nothing is on screen. While
        /// visible, removals always fully reset the list, and updates choose between reload and
        /// full reset based on whether the friend's cell is on screen.
        /// </summary>
        public void UpdateFriends(string friendId, FriendStatusChange statusChange,UserModel userModel)
        {
            if (IsCanvasEnabled())
            {
                // GetComponentsInChildren without arguments returns only active FriendCell
                // components, so these are the cells the scroller currently shows.
                var cells = content.scroller.gameObject.transform.GetComponentsInChildren<FriendCell>();
                switch (statusChange)
                {
                    case FriendStatusChange.Removed:
                        HandleRemoveFriend(friendId, cells,userModel);
                        break;
                    case FriendStatusChange.Added:
                        SetFriendList(userModel);
                        break;
                    case FriendStatusChange.Updated:
                        HandleUpdatedFriend(friendId, cells,userModel);
                        break;
                }
            }
            else
            {
                SetFriendList(userModel);
            }
        }

        /// <summary>
        /// Passes only the freshly sorted list to ReloadData, whereas SetFriendList passes it with
        /// the Friend tab type to SetUsers.
        /// </summary>
        private void UpdateFriendList(UserModel userModel)
        {
            content.ReloadData(userModel.GetSortedFriendListWithInvitables());
        }

		private void SetFriendList(UserModel userModel)
		{
			content.SetUsers(FriendTabType.Friend, userModel.GetSortedFriendListWithInvitables());
		}

        private void HandleUpdatedFriend(string friendId, FriendCell[] visibleCells, UserModel userModel)
        {
            if (null == visibleCells)
            {
                return;
            }
            for (int i = 0; i < visibleCells.Length; i++)
            {
                // An updated friend whose cell is on screen gets a reload so the visible row
                // refreshes; otherwise the list goes through SetFriendList.
                if (friendId.Equals(visibleCells[i].GetFriendId()))
                {
                    UpdateFriendList(userModel);
                    return;
                }
            }

            SetFriendList(userModel);
        }

        private void HandleRemoveFriend(string removedFriend, FriendCell[] visibleCells,UserModel userModel)
        {
            if (null == visibleCells)
            {
                return;
            }
            for (int i = 0; i < visibleCells.Length; i++)
            {
                // A removed friend forces a full reset, since the list gets shorter.
                if (removedFriend.Equals(visibleCells[i].GetFriendId()))
                {
                    SetFriendList(userModel);
                    return;
                }
            }
            SetFriendList(userModel);
        }

        public void SetFriends(List<Friend> friends)
        {
            // The loading overlay stays up until the injected UserModel reports that friends have
            // been received; setting friends also hides the guest placeholder.
            loadingPanel.SetActive(!userModel.IsFriendsReceived);
            content.SetUsers(FriendTabType.Friend, friends);
            guestPlaceholder.gameObject.SetActive(false);
        }

        public void SetFriendsLeaderboardEmptyContent()
        {
            guestPlaceholder.gameObject.SetActive(true);
        }
    }
}
