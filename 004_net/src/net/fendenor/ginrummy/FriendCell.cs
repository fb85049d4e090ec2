/*
 * Shows one row of the scrolling friends or leaderboard list. UpdateCell binds a Friend, the tab
 * type, the row index and the viewer's id, then fills in text, the alternating background, rank
 * digits, online dots, the action button, a vertical layout shift, hiding for invitable friends,
 * the crown, the flag and the win streak. RefreshCellView reruns only the online, win-streak and
 * button steps for the friend already bound. OnButtonClicked turns the tab and friend state into a
 * BottomTabButtonActionType and reports the friend's uid through onButtonClicked. The owner
 * supplies unsendableFriends, which blocks the send-coins button.
 */
using System;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.gaminglib.util;

namespace net.fendenor.ginrummy
{
    public class FriendCell : EnhancedScrollerCellView
    {
        /// <summary>
        /// GREEN tints action buttons and status text; WHITE is used for send-coins buttons and
        /// button labels.
        /// </summary>
        private static Color GREEN = new Color32(19, 255, 0, 255);
        private static Color WHITE = new Color32(255, 255, 255, 255);

        public delegate void ButtonClickedDelegate(long userId, BottomTabButtonActionType buttonType);
        public ButtonClickedDelegate onButtonClicked;
        /// <summary>
        /// Holds uids as strings; ShowSendChipsButton compares them with friend.uid.ToString().
        /// </summary>
        public List<string> unsendableFriends;

        public TextMeshProUGUI username;
        public TextMeshProUGUI chips;
        public TextMeshProUGUI level;
        public TextMeshProUGUI buttonText;

        public Button button;
        public RawImage profileImage;
        public GameObject crownImage;
        public Image backgroundImage;
        public Image onlineIndicator;
        public Image offlineIndicator;

        public GameObject rankGroup;
        public Image rankDigit1;
        public Image rankDigit2;
        public Sprite[] rankDigitSprites;

        public Image ringImage;
        public Image chipImage;
        public Image levelImage;

        [SerializeField] private GameObject leaderboardTopCrown;
        [SerializeField] private Crown      crown;
        [SerializeField] private Flag       flag;
        [SerializeField] private Image      winStreakImage;

        private Friend        friend;
        private FriendTabType tabType;
        private long          myUserId;
        /// <summary>
        /// Holds the profile image's unshifted y. UpdateContentPosition measures against it, so
        /// rebinding a recycled cell moves it to the right layout instead of adding shifts
        /// together.
        /// </summary>
        private float         originalY;
        private float         moveDistance;

        private void Awake()
        {
            // This captures the y before any shift, so it must run before the first
            // UpdateContentPosition.
            originalY = ((RectTransform) profileImage.transform).anchoredPosition.y;
            moveDistance = -40;
        }

        public string GetFriendId()
        {
            // Returns "0" when no friend has been bound yet.
            return friend != null ? friend.uid.ToString() : "0";
        }

        public void Reset(PictureUtil pictureUtil)
        {
            pictureUtil.ResetProfilePicture(profileImage);
        }

        public void UpdateCell(FriendTabType tabType, Friend friend, int dataIndex, long myUserId)
        {
            this.friend = friend;
            this.tabType = tabType;
            this.myUserId = myUserId;
            username.text = friend.GetShortName();
            level.text = friend.level.ToString();
            chips.text = TextUtil.GetFormattedChipString(friend.chips);
            // dataIndex % 2 alternates between the two colours, so rows 0, 2 and 4 share the first
            // one.
            backgroundImage.color = GinRummyConstants.BOTTOM_TAB_BG_COLORS[dataIndex % 2];

            if (tabType == FriendTabType.Friend || tabType == FriendTabType.LeaderboardFriend)
            {
                // Only the Friend and LeaderboardFriend tabs give the profile opener a user id.
                GetComponent<UserProfileOpener>().userId = friend.uid.ToString();
            }

            // Every tab except Friend shows a rank, which is one-based: row 0 shows 1.
            bool showRank = tabType != FriendTabType.Friend;
            rankGroup.SetActive(showRank);
            if (showRank)
            {
                UpdateRankImages(dataIndex + 1);
            }

            // Online and offline dots appear only for non-invitable friends on the Friend tab, the
            // same rule as SetOnlineIndicator.
            if (tabType == FriendTabType.Friend && !friend.IsInvitable)
            {
                onlineIndicator.gameObject.SetActive(friend.online);
                offlineIndicator.gameObject.SetActive(!friend.online);
            }
            else
            {
                onlineIndicator.gameObject.SetActive(false);
                offlineIndicator.gameObject.SetActive(false);
            }

            UpdateButton();
            UpdateContentPosition();
            UpdateForInvitableFriend();
            ShowCrown();
            ShowFlag();
            ShowWinStreak();
        }

        private void ShowFlag()
        {
            flag.Show(friend);
        }

        private void ShowWinStreak()
        {
            if (friend.isOnFire)
            {
                ringImage.enabled = false;
                winStreakImage.enabled = true;
            }
            else
            {
                ringImage.enabled = true;
                winStreakImage.enabled = false;
            }
        }

        private void ShowCrown()
        {
            if (IsLeader())
            {
                leaderboardTopCrown.SetActive(true);
            }
            else
            {
                leaderboardTopCrown.SetActive(false);
                crown.Show(friend, CrownSize.Small);
            }
        }

        /// <summary>
        /// This works on the friend stored by UpdateCell, so it must follow a bind. It picks up
        /// changes to that Friend's state without a full rebind.
        /// </summary>
        public override void RefreshCellView()
        {
            SetOnlineIndicator();
            ShowWinStreak();
            UpdateButton();
        }

        private void SetOnlineIndicator()
        {
            if (tabType == FriendTabType.Friend && !friend.IsInvitable)
            {
                onlineIndicator.gameObject.SetActive(friend.online);
                offlineIndicator.gameObject.SetActive(!friend.online);
            }
            else
            {
                onlineIndicator.gameObject.SetActive(false);
                offlineIndicator.gameObject.SetActive(false);
            }
        }

        private void UpdateForInvitableFriend()
        {
            // Invitable friends hide their level and chips, together with the icons next to them.
            bool show = !friend.IsInvitable;
            levelImage.gameObject.SetActive(show);
            level.gameObject.SetActive(show);
            chips.gameObject.SetActive(show);
            chipImage.gameObject.SetActive(show);
        }

        public void OnButtonClicked()
        {
            if (onButtonClicked != null)
            {
                // The action defaults to SendChips, so every tab other than Friend reports
                // SendChips. On the Friend tab, being in a table gives Join and being invitable
                // gives Invite. Invite hides the button before the callback, SendChips after it.
                BottomTabButtonActionType buttonType = BottomTabButtonActionType.SendChips;
                if (tabType == FriendTabType.Friend)
                {
                    if (friend.isInTable)
                    {
                        buttonType = BottomTabButtonActionType.Join;
                    }
                    else if (friend.IsInvitable)
                    {
                        buttonType = BottomTabButtonActionType.Invite;
                        HideButton();
                    }
                }
                
                onButtonClicked(friend.uid, buttonType);

                // Hiding the button after sending stops a second send. A later refresh runs
                // UpdateButton, which rebuilds the button.
                if (buttonType == BottomTabButtonActionType.SendChips)
                {
                    HideButton();
                }
            }
        }

        private void UpdateRankImages(int rank)
        {
            // There are only two digit images, so ranks above 99 leave them untouched.
            if (rank > 99)
            {
                return;
            }

            rankDigit1.gameObject.SetActive(true);
            // rankDigitSprites is indexed by digit. Rank 7 shows sprite 7 with the second digit
            // hidden; rank 42 shows sprites 4 and 2.
            rankDigit2.gameObject.SetActive(rank >= 10);
            if (rank < 10)
            {
                rankDigit1.sprite = rankDigitSprites[rank];
            }
            else
            {
                rankDigit1.sprite = rankDigitSprites[rank / 10];
                rankDigit2.sprite = rankDigitSprites[rank % 10];
            }
        }

        private bool IsLeader()
        {
            // dataIndex here is the inherited cell field, not UpdateCell's parameter. The leader
            // is the top row on any non-Friend tab.
            return dataIndex == 0 && tabType != FriendTabType.Friend;
        }

        /// <summary>
        /// The tournament and daily leaderboard tabs get no action button, and
        /// UpdateContentPosition shifts their content down.
        /// </summary>
        private bool ShouldHideButton()
        {
            return tabType == FriendTabType.LeaderboardTournament ||
                   tabType == FriendTabType.LeaderboardDaily;
        }

        private void UpdateButton()
        {
            // Each update starts hidden with auto sizing on, because InPrivateTable turns auto
            // sizing off and a recycled cell would otherwise keep that setting.
            HideButton();
            buttonText.enableAutoSizing = true;
            switch (tabType)
            {
                case FriendTabType.LeaderboardFriend:
                    if (!friend.IsGuest)
                    {
                        ShowSendChipsButton();
                    }
                    break;

                case FriendTabType.Friend:
                    // The branches run in priority order: tournament, table, private table,
                    // online, invitable, then non-guest. A friend who is online and also in a
                    // table shows JOIN.
                    if (friend.isInTournament)
                    {
                        SetInTournament();
                    }
                    else if (friend.isInTable)
                    {
                        ShowJoinFriendButton();
                    }
                    else if (friend.isInPrivate)
                    {
                        InPrivateTable();
                    }
                    else if (friend.online)
                    {
                        SetOnline();
                    }
                    else if (friend.IsInvitable)
                    {
                        ShowInviteButton();
                    }
                    else if (!friend.IsGuest)
                    {
                        ShowSendChipsButton();
                    }
                    break;
            }
        }

        public void HideButton()
        {
            button.gameObject.SetActive(false);
            buttonText.gameObject.SetActive(false);
        }

        private void ShowSendChipsButton()
        {
            // No button is shown for a uid in unsendableFriends or for the viewer's own row.
            if (unsendableFriends.Contains(friend.uid.ToString()) ||
                myUserId == friend.uid) return;

            button.gameObject.SetActive(true);
            SetButtonColor(button, WHITE);
            buttonText.gameObject.SetActive(true);
            buttonText.text = "SEND COINS";
            buttonText.color = WHITE;
            button.gameObject.name = "FriendTabSendChipsButton";
        }

        private void ShowInviteButton()
        {
            button.gameObject.SetActive(true);
            SetButtonColor(button, GREEN);
            buttonText.gameObject.SetActive(true);
            buttonText.text = "INVITE";
            buttonText.color = WHITE;
            button.gameObject.name = "FriendTabInviteButton";
        }

        private void ShowJoinFriendButton()
        {
            button.gameObject.SetActive(true);
            buttonText.gameObject.SetActive(true);
            SetButtonColor(button, GREEN);
            buttonText.color = WHITE;
            buttonText.text = "JOIN";
            button.gameObject.name = "JoinFriendButton";
        }

        private void SetOnline()
        {
            // The status states hide the button image but show its label as green text.
            button.gameObject.SetActive(false);
            buttonText.gameObject.SetActive(true);
            SetButtonColor(button, GREEN);
            buttonText.text = "ONLINE";
            buttonText.color = GREEN;
        }

        private void SetInTournament()
        {
            button.gameObject.SetActive(false);
            buttonText.gameObject.SetActive(true);
            SetButtonColor(button, GREEN);
            buttonText.text = "PLAYING\nAT LUCKY VEGAS";
            buttonText.color = GREEN;
        }

        private void InPrivateTable()
        {
            button.gameObject.SetActive(false);
            buttonText.gameObject.SetActive(true);
            SetButtonColor(button, GREEN);
            buttonText.enableAutoSizing = false;
            // The two-line private-table label uses a fixed size of 31 instead of auto sizing.
            buttonText.fontSize = 31;
            buttonText.text = "PLAYING\nAT PRIVATE TABLE";
            buttonText.color = GREEN;
        }

        private void SetButtonColor(Button button, Color color)
        {
            button.GetComponent<Image>().color = color;
        }

        private void UpdateContentPosition()
        {
            // The shift is the target y minus the current y. With originalY 0 on a tournament tab,
            // the shift is -40; rebinding the same cell to the Friend tab gives 0 - (-40) = +40.
            float shift = (ShouldHideButton() ? originalY + moveDistance : originalY) -
                          ((RectTransform) profileImage.transform).anchoredPosition.y;
            if (shift != 0)
            {
                // All ten elements move by the same amount, including profileImage, the reference
                // for the next calculation.
                Move((RectTransform) rankGroup.transform, shift);
                Move((RectTransform) username.transform, shift);
                Move((RectTransform) chips.transform, shift);
                Move((RectTransform) crownImage.transform, shift);
                Move((RectTransform) level.transform, shift);
                Move((RectTransform) profileImage.transform, shift);
                Move((RectTransform) chipImage.transform, shift);
                Move((RectTransform) ringImage.transform, shift);
                Move((RectTransform) levelImage.transform, shift);
                Move((RectTransform) winStreakImage.transform, shift);
            }
        }

        private void Move(RectTransform rectTransform, float y)
        {
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x,
                                                         rectTransform.anchoredPosition.y + y);
        }
    }
}
