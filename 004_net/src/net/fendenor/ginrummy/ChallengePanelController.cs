/*
 * Bottom panel with two tabs, one listing players and one listing friends, plus a search box that
 * filters the active tab by name prefix. SetPlayers and SetFriends store the full lists and hand
 * them to the tab views. Typed text reaches OnSearchFriendInputTextUpdated through the
 * InputFieldController hook set up in Awake, and that handler either filters a copy of the active
 * list or restores the full one. Friend status changes arrive through a signal subscribed in Start
 * and removed in OnDestroy, and are forwarded to the friends tab only while the panel is active.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using net.fendenor.ginrummy.signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class ChallengePanelController : AbstractBottomPanel
    {
        public enum ChallengeType
        {
            Players,
            Friends
        }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public FriendStatusChangeSignal friendStatusChangeSignal { get; set; }

        [SerializeField] private GameObject playersPassiveHeader;
        [SerializeField] private GameObject friendsPassiveHeader;

        [SerializeField] private GameObject playersActiveHeader;
        [SerializeField] private GameObject friendsActiveHeader;

        [SerializeField] private TabTitleText playersHeaderText;
        [SerializeField] private TabTitleText friendssHeaderText;

        [SerializeField] private ChallengeTab playersContent;
        [SerializeField] private ChallengeTab friendsContent;

        [SerializeField] private InputField searchFriendInputField;
        [SerializeField] private TextMeshProUGUI noFriendText;

        /// <summary>
        /// Unfiltered lists as last supplied; filtering works on copies, so these stay complete.
        /// </summary>
        private List<ChallengeUser> players;
        private List<ChallengeUser> friends;
        /// <summary>
        /// Tab that the filter and ResetFilter act on; it is updated only after a tab switch has
        /// cleared the search.
        /// </summary>
        private ChallengeType challengeType;

        protected override void Awake()
        {
            base.Awake();
            var inputFieldController = gameObject.GetComponentInChildren<InputFieldController>();
            // Expects an InputFieldController among the children; its textUpdated callback drives
            // filtering.
            inputFieldController.textUpdated = OnSearchFriendInputTextUpdated;
        }

        protected override void Start()
        {
            base.Start();
            friendStatusChangeSignal.AddListener(OnFriendStatusChange);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            friendStatusChangeSignal.RemoveListener(OnFriendStatusChange);
        }

        public void CloseButtonPressed()
        {
            Hide();
        }

        /// <summary>
        /// Integer overload for UI bindings: 0 selects Players, and any other value casts to a
        /// ChallengeType that is not Players and so takes the Friends branch.
        /// </summary>
        public void SelectTab(int tabType)
        {
            SelectTab((ChallengeType)tabType);
        }

        public void SelectTab(ChallengeType challengeType)
        {
            // ResetFilter runs while challengeType still holds the old tab, so the tab being left
            // is restored to its full list before the switch.
            if (!string.IsNullOrEmpty(searchFriendInputField.text))
            {
                ResetFilter();
            }

            this.challengeType = challengeType;

            if (challengeType == ChallengeType.Players)
            {
                playersPassiveHeader.SetActive(false);
                playersActiveHeader.SetActive(true);

                friendsPassiveHeader.SetActive(true);
                friendsActiveHeader.SetActive(false);

                playersContent.gameObject.SetActive(true);
                friendsContent.gameObject.SetActive(false);

                playersHeaderText.Activate();
                friendssHeaderText.Deactivate();

                // The placeholder is rewritten only while search is enabled, so the
                // disabled-search message set by SetSearchFriendEnable stays in place.
                if (searchFriendInputField.interactable)
                {
                    searchFriendInputField.placeholder.gameObject.GetComponent<Text>().text = "Search for a player";
                }
            }
            else
            {
                playersPassiveHeader.SetActive(true);
                playersActiveHeader.SetActive(false);

                friendsPassiveHeader.SetActive(false);
                friendsActiveHeader.SetActive(true);

                playersContent.gameObject.SetActive(false);
                friendsContent.gameObject.SetActive(true);

                playersHeaderText.Deactivate();
                friendssHeaderText.Activate();

                if (searchFriendInputField.interactable)
                {
                    searchFriendInputField.placeholder.gameObject.GetComponent<Text>().text = "Search for a friend";
                }
            }
        }

        public void SetSearchFriendEnable(bool enable)
        {
            if (enable)
            {
                searchFriendInputField.interactable = true;
                searchFriendInputField.placeholder.gameObject.GetComponent<Text>().text = "Search for a friend";
            }
            else
            {
                searchFriendInputField.interactable = false;
                searchFriendInputField.placeholder.gameObject.GetComponent<Text>().text = "Searching names is available at private tables only.";
            }
        }

        public void SetPlayers(List<ChallengeUser> players, bool isSearchFriendEnabled)
        {
            this.players = players;
            playersContent.SetData(players, isSearchFriendEnabled);
            playersContent.ChallengePanelController = this;
        }

        public void SetFriends(List<ChallengeUser> friends)
        {
            this.friends = friends;
            friendsContent.SetData(friends);
            // The empty-friends text appears only when there are no friends and the current table
            // is not private; guests get the shorter message without the invite question.
            noFriendText.gameObject.SetActive(friends.Count == 0 && !gameModel.TableInfo.isPrivate);
            noFriendText.text = userModel.user.IsGuest ? "YOU CURRENTLY HAVE NO GAME BUDDIES ONLINE." : "YOU CURRENTLY HAVE NO GAME BUDDIES ONLINE.\nWOULD YOU LIKE TO ADD MORE FRIENDS?";
        }

        public void OnSearchFriendInputTextUpdated(string inputText)
        {
            if (string.IsNullOrEmpty(inputText))
            {
                ResetFilter();
            }
            else
            {
                FilterUsers(inputText);
            }
        }

        private void OnFriendStatusChange(FriendStatusChangeResponse friendStatusChangeResponse)
        {
            if (gameObject.activeInHierarchy)
            {
                friendsContent.UpdateData(friendStatusChangeResponse);
            }
        }

        private void FilterUsers(string name)
        {
            // Copies the active tab's full list so removals leave the stored list intact.
            var filteredData = new List<ChallengeUser>((challengeType == ChallengeType.Players) ? players : friends);

            var filterCount = filteredData.Count;
            // Iterates from the end so removing an entry does not shift the entries still to be
            // checked.
            for (var i = filterCount - 1; i >= 0; i--)
            {
                var user = filteredData[i];
                // Case-insensitive prefix match in the current culture: "an" keeps "Anna" and
                // "Andre" but drops "Dan".
                if (!filteredData[i].name.StartsWith(name, true, CultureInfo.CurrentCulture))
                {
                    filteredData.Remove(user);
                }
            }

            var tab = challengeType == ChallengeType.Players ? playersContent : friendsContent;
            tab.SetData(filteredData);
        }

        private void ResetFilter()
        {
            searchFriendInputField.text = string.Empty;
            if (challengeType == ChallengeType.Players)
            {
                // A list that has not been supplied yet leaves its tab as it is.
                if (players != null)
                {
                    playersContent.SetData(players);
                }
            }
            else
            {
                if (friends != null)
                {
                    friendsContent.SetData(friends);
                }
            }
        }
    }
}
