/*
 * Empty-inbox panel that picks its buttons and wording from the inbox model and the user's state.
 * When some friends have no conversation yet, it offers the friend picker. Otherwise it says the
 * user has no friends and offers Facebook login to guests or a Facebook invite to signed-in users.
 * The button handlers start the login, send the invite or open MessageFriendSelectListView.
 */
using net.fendenor.gaminglib.network;
using net.fendenor.ginrummy.signals;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class MessageDataNotification : View
    {
        [SerializeField]
        private TextMeshProUGUI header;
        [SerializeField]
        private TextMeshProUGUI desc;
        [SerializeField]
        private Button facebookButton;
        [SerializeField]
        private Button inviteFriendsButton;
        [SerializeField]
        private Button friendListButton;

        [Inject]
        public UserModel UserModel { get; set; }
        [Inject]
        public InboxMessageModel InboxMessageModel { get; set; }
        [Inject]
        public LoadingWidgetController LoadingWidgetController { get; set; }
        [Inject]
        public StartFacebookLoginSignal StartFacebookLoginSignal { get; set; }
        [Inject]
        public FacebookHelper FacebookHelper { get; set; }

        [SerializeField]
        private MessageFriendSelectListView messageFriendSelectListView;

        public void UpdateData()
        {
            // A non-empty friendsWithoutThreads list means there are friends to start a
            // conversation with. In every branch exactly one of the three buttons ends up active.
            if(InboxMessageModel.friendsWithoutThreads.Count > 0)
            {
                facebookButton.gameObject.SetActive(false);
                inviteFriendsButton.gameObject.SetActive(false);
                friendListButton.gameObject.SetActive(true);
                header.text = "You don't have any message yet.";
                desc.text = "Why don't you start a conversation with your friends?";
                // Each branch sets its own font size, so switching between the two states always
                // resets it.
                desc.fontSize = 34;

            }
            else
            {
                if (UserModel.user.IsGuest)
                {
                    facebookButton.gameObject.SetActive(true);
                    inviteFriendsButton.gameObject.SetActive(false);
                }
                else
                {
                    facebookButton.gameObject.SetActive(false);
                    inviteFriendsButton.gameObject.SetActive(true);
                }

                friendListButton.gameObject.SetActive(false);
                header.text = "You don't have any friends yet.";
                desc.text = "To add a friend at the game tables, tap opponent's avatar and then tap the \"Add Friend\" button. Or you can invite your Facebook friends.";
                desc.fontSize = 24.8f;
            }
        }

        public void OnFacebookButtonPressed()
        {
            // The loading widget is shown before the login signal is dispatched; nothing in this
            // view hides it again.
            LoadingWidgetController.ShowLoadingWidget();
            StartFacebookLoginSignal.Dispatch(LoginType.FACEBOOK);
        }

        public void OnInviteFriendsButtonPressed()
        {
            FacebookHelper.SendInviteRequest();
        }

        public void OnFriendListButtonPressed()
        {
            // This passes the model's own list. The picker copies it before use, so clearing the
            // picker leaves the model's list untouched.
            messageFriendSelectListView.Show(InboxMessageModel.friendsWithoutThreads);
        }
    }
}
