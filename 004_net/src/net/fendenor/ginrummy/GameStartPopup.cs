/*
 * Runs the pre-game table popup, which shows both players, the table's stakes and a start
 * countdown, and switches between inviting, waiting-to-start and ready states. Signals for joins,
 * leaves, game start, table join and leave, disconnects and opponent readiness are subscribed in
 * PostConstructTwo and removed in OnDestroy, and most handlers act only while the popup's object
 * is active. The Kind setter is the one switch that rebuilds buttons, texts, the searching
 * animation and the countdown delegate fed by the base popup's OnCountdown. Static fields hold the
 * ready request, an opponent-ready flag and saved countdown progress, which outlive any one popup
 * instance.
 */
using System;
using System.Collections;
using TMPro;
using Wellezo.GinRummyPlus.Analytics;
using UnityEngine;
using UnityEngine.UI;
using net.fendenor.ginrummy.util;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using Wellezo.GinRummyPlus.Gifts;

namespace net.fendenor.ginrummy
{
    public class GameStartPopup : Popup
    {
        public enum PopupKind
        {
            None,
            Invite,
            Start,
            Ready
        };

        /// <summary>
        /// Countdown length in seconds. It is shown as the starting countdown text in the invite
        /// layout, and join responses use it to work out how much of the countdown remains.
        /// </summary>
        private const int startTime = 10;

        /// <summary>
        /// When this is true at the end of ActivateAnimation, the opponent-ready handling runs once
        /// through OnOpponentReady and the flag is cleared.
        /// </summary>
        public static bool opponentReadyBeforePopup;

        /// <summary>
        /// One shared request instance is sent each time the green button is pressed in the Start
        /// state.
        /// </summary>
        private static readonly ReadyToStartRequest readyRequest = new ReadyToStartRequest();
        /// <summary>
        /// Together with its set time, this stores the countdown progress saved by
        /// GreyButtonPressed; being static, it outlives this popup instance.
        /// </summary>
        private static float gameStartDuration;
        private static float gameStartDurationSetTime;
        /// <summary>
        /// True means the next StartTimeout begins from zero. GreyButtonPressed clears it so the
        /// saved progress is resumed, and UserJoined sets it again for a new opponent.
        /// </summary>
        public static bool gameStartReset = true;
        public TMPro.TextMeshProUGUI scoreText = default;
        public TMPro.TextMeshProUGUI typeText = default;
        public TMPro.TextMeshProUGUI betText = default;
        public TMPro.TextMeshProUGUI jackpotText = default;
        public Image typeIcon;
        public Image backgroundGlow;
        public Sprite onlyGinSprite;
        public Sprite ginAndKnockSprite;
        [SerializeField] private Shine shine;

        public TMPro.TextMeshProUGUI searchingText = default;

        private string searchString;
        private string[] searchStrings;
        /// <summary>
        /// Set when the searching animation is requested while the object is inactive;
        /// ActivateAnimation starts the animation later.
        /// </summary>
        private bool shouldStartSearchingTextAnimation;
        /// <summary>
        /// Holds the running or pending enumerator so it can be stopped; it is null when no
        /// animation exists.
        /// </summary>
        private IEnumerator searchingTextAnimation;
        public PopupUser leftPopupUser;
        public PopupUser rightPopupUser;
        public Action<float> countdownAction;
        private PopupKind kind = PopupKind.None;
        /// <summary>
        /// Records whether the current opponent has signalled ready; ShowReadyWarning uses it to
        /// decide whether to start or stop the shine.
        /// </summary>
        private bool opponentReady;
        private User leftUser;
        private User rightUser;

        public TMPro.TextMeshProUGUI greenButtonText = default;
        public TMPro.TextMeshProUGUI countdownText = default;
        public TMPro.TextMeshProUGUI greenButtonInfoText = default;
        public TMPro.TextMeshProUGUI greenButtonWaitingText = default;
        public TMPro.TextMeshProUGUI greyButtonText = default;
        public Image startImage;
        public Image readyImage;
        public Image countdownImage;
        public Button greenButton;
        public Button greyButton;
        [Header("Accessories")]
        [SerializeField] private Crown leftCrown;
        [SerializeField] private Crown rightCrown;
        [SerializeField] private Flag leftFlag;
        [SerializeField] private Flag rightFlag;

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public UserJoinedSignal userJoinedSignal { get; set; }

        [Inject]
        public UserLeftSignal userLeftSignal { get; set; }

        [Inject]
        public StartGameSignal startGameSignal { get; set; }

        [Inject]
        public PictureUtil pictureUtil { get; set; }

        [Inject]
        public SocketDisconnectedSignal socketDisconnectedSignal { get; set; }

        [Inject]
        public LeaveTableRequestSignal leaveTableRequestSignal { get; set; }

        [Inject]
        public JoinTableSignal JoinTableSignal { get; set; }

        [Inject]
        public INetworkService networkService { get; set; }

        [Inject]
        public OpponentReadyTextChatSignal opponentReadyTextChatSignal { get; set; }

        [Inject]
        public OpponentReadyToStartSignal opponentReadyToStartSignal { get; set; }

        [Inject]
        public GameStartPopupToggledSignal GameStartPopupToggledSignal { get; set; }

        [Inject]
        public LeaveTableSignal leaveTableSignal { get; set; }

        [Inject]
        public FirstUserAnalytics firstUserAnalytics { get; set; }

        private static float GameStartDuration
        {
            // Returns the stored value plus the game time since it was stored. For example, 3
            // stored at Time.time 100 and read at 104.6 gives 7.6, which StartTimeout rounds to 8.
            get { return gameStartDuration + (Time.time - gameStartDurationSetTime); }
            set
            {
                gameStartDuration = value;
                gameStartDurationSetTime = Time.time;
            }
        }

        /// <summary>
        /// Subscribes the signal handlers. Every listener added here is removed again in OnDestroy,
        /// so any new subscription needs a matching removal there.
        /// </summary>
        [PostConstruct(2)]
        public void PostConstructTwo()
        {
            userJoinedSignal.AddListener(UserJoined);
            userLeftSignal.AddListener(UserLeft);
            startGameSignal.AddListener(GameStarted);
            socketDisconnectedSignal.AddListener(SocketDisconnected);
            JoinTableSignal.AddListener(OnJoinTable);
            opponentReadyToStartSignal.AddListener(OnOpponentReady);
            leaveTableSignal.AddListener(OnLeaveTable);
        }

        public Table CurrentTable
        {
            set
            {
                scoreText.text = string.Format("{0} {1}", Table.GetGameType(value.gameType).ToString(), "POINTS");
                typeText.text = value.isOnlyGin ? "STRAIGHT GIN" : "KNOCK & GIN";
                betText.text = TextUtil.GetFormattedChipString(value.bet, ",", false, true);
                jackpotText.text = TextUtil.GetFormattedChipString(value.safeChips, ",", false, true);
                typeIcon.sprite = value.isOnlyGin ? onlyGinSprite : ginAndKnockSprite;

                backgroundGlow.gameObject.SetActive(value.isPrivate);

                // The table's start time becomes the base popup's timeout.
                timeout = value.gameStartTime;
            }
        }

        public int Jackpot
        {
            set { jackpotText.text = TextUtil.GetFormattedChipString(value, ",", false, true); }
        }

        public PopupKind Kind
        {
            get { return kind; }
            // The matching Set method runs before kind is stored, so inside those methods Kind
            // still reports the previous state. None stores the value and leaves the layout as it
            // was.
            set
            {
                if (value == PopupKind.Invite)
                {
                    SetInvitePopup();
                }
                else if (value == PopupKind.Start)
                {
                    SetStartPopup();
                }
                else if (value == PopupKind.Ready)
                {
                    // Ready reuses the Start layout with the green button disabled.
                    // SetStartPopup(true) neither replaces the Start countdown delegate nor
                    // restarts the timeout, so both keep running.
                    SetStartPopup(true);
                }

                kind = value;
            }
        }

        public User LeftUser
        {
            get { return leftUser; }
            set
            {
                // A null value is ignored and keeps the previous user. Clearing the right player
                // goes through SetUserLeft, which writes the backing field directly.
                if (value != null)
                {
                    leftPopupUser.name.text = value.name;
                    leftPopupUser.chips.text = TextUtil.GetFormattedChipString(value.chips, ",", false, true);
                    leftPopupUser.level.text = value.level.ToString();

                    leftFlag.Show(value);
                    leftCrown.Show(value);

                    leftUser = value;
                }
            }
        }

        public User RightUser
        {
            get { return rightUser; }
            set
            {
                // Same rule as LeftUser: a null value changes nothing.
                if (value != null)
                {
                    rightPopupUser.name.text = value.name;
                    rightPopupUser.chips.text = TextUtil.GetFormattedChipString(value.chips, ",", false, true);
                    rightPopupUser.level.text = value.level.ToString();

                    rightFlag.Show(value);
                    rightCrown.Show(value);

                    rightUser = value;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();

            searchString = "searching for\nplayers";
            // Four frames ending in zero to three dots, cycled by SearchingTextAnimation.
            searchStrings = new string[] { searchString, searchString + ".", searchString + "..", searchString + "..." };

            //Hide all content at first
            greenButton.transform.localScale = Vector3.zero;
            // Zero scale lets the OpeningAnimation calls in ActivateAnimation grow each element in
            // turn.
            greyButton.transform.localScale = Vector3.zero;
            countdownImage.transform.localScale = Vector3.zero;
        }

        public override void Restore()
        {
            base.Restore();

            // None only stores the kind without touching the layout; the next Kind assignment
            // rebuilds it.
            Kind = PopupKind.None;
        }

        protected override void OnDestroy()
        {
            //removeEventListeners
            userJoinedSignal.RemoveListener(UserJoined);
            userLeftSignal.RemoveListener(UserLeft);
            startGameSignal.RemoveListener(GameStarted);
            socketDisconnectedSignal.RemoveListener(SocketDisconnected);
            JoinTableSignal.RemoveListener(OnJoinTable);
            opponentReadyToStartSignal.RemoveListener(OnOpponentReady);
            leaveTableSignal.RemoveListener(OnLeaveTable);
        }

        /// <summary>
        /// Reaching the timeout triggers nothing in this popup.
        /// </summary>
        protected override void OnTimeOut()
        {
        }

        protected override IEnumerator ActivateAnimation()
        {
            shine.StopShining();

            // show wheel of fortune button and increase height if there is a quest that requires this has notify
            var eventResponse = gameModel.questEventResponse;

            // All three conditions must hold to reserve 50 units of extra height: a quest response
            // exists, it asks for the wheel button, and it has a notification quest matching this
            // table's game type, bet and jackpot chips.
            if (eventResponse != null &&
                eventResponse.ShouldShowWheelPanelButton() &&
                eventResponse.GetNotificationQuest(0, gameModel.TableInfo.gameType, gameModel.TableInfo.bet, gameModel.safeChips) != null)
            {
                screenSizeScaleRatio = ViewUtil.CalculateScaleRatioAccordingToScreenSize(gameObject, 50f);
                transform.localPosition = new Vector3(0, -40, 0);
            }
            else if (userModel.HasWinStreakRecoverChance)
            {
                //win streak recover adjustment
                screenSizeScaleRatio = ViewUtil.CalculateScaleRatioAccordingToScreenSize(gameObject, 100f);
                transform.localPosition = new Vector3(0, -40, 0);
            }
            else
            {
                // With nothing extra to show, no height is reserved and the popup stays centred.
                screenSizeScaleRatio = ViewUtil.CalculateScaleRatioAccordingToScreenSize(gameObject, 0f);
                transform.localPosition = GinRummyConstants.VECTOR_ZERO;
            }

            // The base animation is started without waiting, so the popup body and the first
            // component animate together; the three components then open one after another.
            StartCoroutine(base.ActivateAnimation());

            yield return StartCoroutine(OpeningAnimation(countdownImage.gameObject, componentOpeningTime, componentDelayTime, 1f));
            yield return StartCoroutine(OpeningAnimation(greyButton.gameObject, componentOpeningTime, 0, 1f));
            yield return StartCoroutine(OpeningAnimation(greenButton.gameObject, componentOpeningTime, 0, 1f));

            // Starts the searching animation that was deferred while the object was inactive.
            if (shouldStartSearchingTextAnimation && searchingTextAnimation != null)
                StartCoroutine(searchingTextAnimation);
            // Runs after the opening animations so the right slot matches gameModel's current
            // opponent.
            CheckOpponent();

            // An opponent-ready notice flagged before opening is handled here, once.
            if (opponentReadyBeforePopup)
            {
                OnOpponentReady(null);
                opponentReadyBeforePopup = false;
            }
        }

        protected override IEnumerator DeactivateAnimation()
        {
            // Components close in the reverse of their opening order, then the base closing
            // animation runs, and OnDismiss is called directly afterwards.
            yield return StartCoroutine(ClosingAnimation(greenButton.gameObject, componentClosingTime, 0f, 1f));
            yield return StartCoroutine(ClosingAnimation(greyButton.gameObject, componentClosingTime, 0f, 1f));
            yield return StartCoroutine(ClosingAnimation(countdownImage.gameObject, componentClosingTime, 0f, 1f));
            yield return StartCoroutine(base.DeactivateAnimation());
            OnDismiss();
        }

        protected override void OnActivate()
        {
            // Re-enables the leave button that GreyButtonPressed disabled during the previous
            // showing.
            greyButton.interactable = true;

            GameStartPopupToggledSignal.Dispatch(true);

            audioManager.PlaySfx("Game start popup");
            pictureUtil.RequestUserProfilePicture(leftUser, leftPopupUser.image);
            pictureUtil.RequestUserProfilePicture(rightUser, rightPopupUser.image);

            SendReadyToNewGameRequestIfNecessary();

            // If a game is already in progress, the popup closes straight after the setup above.
            if (gameModel.IsGameInProgress())
                Dismiss();
        }

        protected override void OnDismiss()
        {
            base.OnDismiss();

            GameStartPopupToggledSignal.Dispatch(false);
            StopSearchingTextAnimation();
            shouldStartSearchingTextAnimation = false;
            // Clearing both actions stops a leave or countdown handler from a previous showing
            // from firing in the next one.
            dismissAction = null;
            countdownAction = null;

            pictureUtil.ResetProfilePicture(leftPopupUser.image);
            pictureUtil.ResetProfilePicture(rightPopupUser.image);
        }

        protected override void StartTimeout()
        {
            // Resumes from the saved progress unless a reset is pending. For example, a saved 7.6
            // becomes 8 before the base countdown starts.
            currentDuration = gameStartReset ? 0f : (Mathf.Round(GameStartDuration));
            base.StartTimeout();
        }

        protected override void OnCountdown(float remainingTime)
        {
            if (countdownAction != null)
            {
                countdownAction.Invoke(remainingTime);
            }
        }

        public override void HandleBackButton()
        {
            // The back button acts exactly like the leave button.
            GreyButtonPressed();
        }

        public void GreyButtonPressed()
        {
            // An action set by a caller takes precedence; otherwise dismissing sends the
            // leave-table request.
            if (dismissAction == null)
            {
                dismissAction =
                    delegate()
                    {
                        leaveTableRequestSignal.Dispatch();
                    };
            }

            // Saves progress and clears the reset flag, so the next StartTimeout resumes from here
            // unless UserJoined sets the flag again.
            GameStartDuration = currentDuration;
            gameStartReset = false;
            // Disabled to block a second press while the popup closes; OnActivate enables it
            // again.
            greyButton.interactable = false;

            firstUserAnalytics.SendGameStartPopup(false);

            Dismiss();
        }

        public void GreenButtonPressed()
        {
            firstUserAnalytics.SendGameStartPopup(true);

            // Invite asks the server for the friends list (only if it has not been received yet)
            // and for invitable users. Start sends the ready request and moves to Ready. In Ready
            // or None the button only dismisses.
            if (Kind == PopupKind.Invite)
            {
                if (!userModel.IsFriendsReceived)
                {
                    networkService.Send(new GetFriendsRequest());
                }

                networkService.Send(new InvitableUserListRequest());
            }
            else if (Kind == PopupKind.Start)
            {
                networkService.Send(readyRequest);
                Kind = PopupKind.Ready;
            }
            else
            {
                Dismiss();
            }
        }

        private void CheckOpponent()
        {
            // Brings the right slot in line with gameModel: a vanished opponent returns the popup
            // to the invite layout, and a new one fills the slot with a full startTime countdown.
            if (gameModel.Opponent == null && RightUser != null)
            {
                StopSearchingTextAnimation();
                SetUserLeft();
            }
            else if (gameModel.Opponent != null && RightUser == null)
            {
                SetUserJoined(gameModel.Opponent, startTime);
            }
        }

        private void SetInvitePopup()
        {
            //Change Right player to :
            //Invitation button OR
            //Searching text
            rightPopupUser.container.SetActive(false);
            searchingText.gameObject.SetActive(true);

            //Show Countdown
            countdownText.text = startTime.ToString();

            //Set Text of info button
            greenButtonInfoText.gameObject.SetActive(false);
            greenButtonWaitingText.gameObject.SetActive(false);

            //Enable Green button
            greenButton.interactable = true;

            //Change Start button to READY -> SEND CHALLANGE
            startImage.enabled = true;
            readyImage.gameObject.SetActive(false);
            greyButtonText.text = "LEAVE";
            greenButtonText.text = "SEND\nCHALLENGE";

            // The delegate and the base timeout are both cleared, so no Start-state countdown
            // keeps updating the invite layout.
            countdownAction = null;
            StopTimeout();

            //Start the animation of the searching text.
            StopSearchingTextAnimation();
            // Stopping first keeps two searching coroutines from running at once when Invite is
            // set repeatedly.
            StartSearchingTextAnimation();
        }

        private void SetStartPopup(bool ready = false)
        {
            //Change the search text animation for right player
            //to the right user.
            rightPopupUser.container.SetActive(true);
            searchingText.gameObject.SetActive(false);

            //Show counter
            countdownText.gameObject.SetActive(true);

            //Set text of info button
            greenButtonInfoText.gameObject.SetActive(!ready);
            greenButtonWaitingText.gameObject.SetActive(ready);

            //Disable Green button during ready
            greenButton.interactable = !ready;

            //Change Start button to Ready
            startImage.enabled = !ready;
            readyImage.gameObject.SetActive(ready);
            greyButtonText.text = "LEAVE";
            greenButtonText.text = string.Empty;

            // Only the Start state installs a new delegate and restarts the timeout; Ready leaves
            // both as they were.
            if (!ready)
            {
                countdownAction = delegate (float remainingTime)
                {
                // Guards against the text reference being gone when the countdown fires.
                if (countdownText == null)
                    {
                        return;
                    }
                    // Float formatting rounds, so 7.6 shows as 08, while the checks below truncate
                    // 7.6 to 7.
                    countdownText.text = remainingTime.ToString("00");

                    // Matches while the remaining time is in the range 5 to just under 6.
                    if ((int)remainingTime == 5 && audioManager != null)
                        audioManager.PlaySfx("Game start popup last 5 secs");

                // With 8 to just under 9 seconds left and ready not yet pressed, the shine is
                // started or stopped depending on opponentReady.
                if ((int)remainingTime == 8 && Kind == PopupKind.Start)
                    {
                        ShowReadyWarning();
                    }
                };

                // Starts the base countdown from the timeout set by CurrentTable or SetUserJoined,
                // with currentDuration prepared by the StartTimeout override.
                StartTimeout();

                // The opponent slot replaces the searching text, so its animation is no longer
                // needed.
                StopSearchingTextAnimation();
            }
        }

        private IEnumerator SearchingTextAnimation()
        {
            // Clears the pending flag so ActivateAnimation does not start this enumerator again.
            shouldStartSearchingTextAnimation = false;

            int stringIndex = 0;
            while (true)
            {
                if (stringIndex >= 0 && stringIndex < searchStrings.Length)
                {
                    searchingText.text = searchStrings[stringIndex];
                }

                // Wraps 3 back to 0, so the text shows no dots, then one, two and three, and
                // repeats; with the 0.25 s wait, one cycle takes a second.
                stringIndex = (stringIndex + 1) % searchStrings.Length;

                yield return new WaitForSeconds(0.25f);
            }
        }

        private void StartSearchingTextAnimation()
        {
            // The enumerator is stored before deciding whether it can start, so both a deferred
            // start and StopSearchingTextAnimation can reach it.
            searchingTextAnimation = SearchingTextAnimation();

            // Unity cannot start a coroutine on an inactive object, so in that case the start is
            // deferred to ActivateAnimation.
            if (gameObject.activeInHierarchy)
                StartCoroutine(searchingTextAnimation);
            else
                shouldStartSearchingTextAnimation = true;
        }

        private void StopSearchingTextAnimation()
        {
            if (searchingTextAnimation != null)
            {
                StopCoroutine(searchingTextAnimation);
                searchingTextAnimation = null;
            }
        }

        private void SetUserLeft()
        {
            // The backing field is cleared directly because the RightUser setter ignores null.
            rightUser = null;
            Kind = PopupKind.Invite;

            pictureUtil.ResetProfilePicture(rightPopupUser.image);
        }

        private void SetUserJoined(User player, float remaining)
        {
            RightUser = player;

            // The timeout is assigned before Kind so it is already in place when SetStartPopup
            // calls StartTimeout.
            timeout = remaining;
            Kind = PopupKind.Start;

            pictureUtil.RequestUserProfilePicture(rightUser, rightPopupUser.image);
        }

        private void SendReadyToNewGameRequestIfNecessary()
        {
            // Sent only when the seat is empty at a table where a game has already been played.
            if (Kind == PopupKind.Invite && gameModel.AnyGameStartedInThisTable())
            {
                networkService.Send(new ReadyToNewGameRequest());
            }
        }

        /// <summary>
        /// The gameModel parameter hides the injected property of the same name, so everything here
        /// reads the model passed in.
        /// </summary>
        public void UpdateTableInfo(GameModel gameModel)
        {
            // Set the table details
            CurrentTable = gameModel.TableInfo;
            Jackpot = gameModel.safeChips;

            // Set the user profile
            User user = gameModel.Opponent;
            if (user == null)
            {
                Kind = PopupKind.Invite;
            }
            else
            {
                // This is a reference comparison: the profile picture is requested again only when
                // a different User object arrives.
                if (RightUser != user)
                {
                    RightUser = user;
                    pictureUtil.RequestUserProfilePicture(rightUser, rightPopupUser.image);
                }

                Kind = PopupKind.Start;
            }
        }

        private void ShowReadyWarning()
        {
            // The shine runs only while the opponent has not yet signalled ready; once they have,
            // it is stopped.
            if (opponentReady)
            {
                shine.StopShining();
                return;
            }
            shine.StartShining();
        }

        #region inevitableSignals
        private void UserJoined(UserJoinedResponse userJoinResponse)
        {
            // Acts only on joins whose player has IsPlayer set, and only while this popup is
            // active.
            if (gameObject != null && gameObject.activeSelf && userJoinResponse.player.IsPlayer)
            {
                opponentReady = false;
                // A new opponent gets a fresh countdown: both the ready flag and the resume of
                // saved progress are reset.
                gameStartReset = true;
                float remaining = userJoinResponse.CalculateRemainingSeconds(startTime);

                SetUserJoined(userJoinResponse.player, remaining);
            }
        }

        private void UserLeft(UserLeftResponse userLeftResponse)
        {
            // Only the player shown in the right slot, matched by uid, switches the popup back to
            // the invite layout.
            if (gameObject.activeSelf && userLeftResponse.player.IsPlayer && RightUser != null && RightUser.uid == userLeftResponse.player.uid)
            {
                SetUserLeft();
                SendReadyToNewGameRequestIfNecessary();
            }
        }

        private void GameStarted(StartGameResponse startGameResponse)
        {
            if (gameObject.activeSelf)
                Dismiss();
        }

        private void OnLeaveTable(LeaveTableResponse leaveTableResponse)
        {
            if (gameObject.activeSelf && leaveTableResponse.isSuccess())
                Dismiss();
        }

        private void SocketDisconnected(SocketState socketState)
        {
            if (gameObject.activeSelf)
            {
                Dismiss();
            }
        }

        private void OnJoinTable()
        {
            // A nonzero gameId while the popup is showing closes it instead of refreshing; when
            // the popup is inactive, the table info is refreshed regardless.
            if (gameModel.gameId != 0 && gameObject.activeSelf)
            {
                Dismiss();
                return;
            }
            UpdateTableInfo(gameModel);
        }

        private void OnOpponentReady(OpponentReadyToStartResponse response)
        {
            // Ignored outside the Start state.
            if (Kind == PopupKind.Start)
            {
                // Runs while opponentReady still holds its old value, so the first ready notice
                // starts the shine; the countdown check at 8 seconds then stops it.
                ShowReadyWarning();
                int maxRandom = GinRummyTexts.GspRandomIMReadyChatStrings.Length;
                // Random.Range with int bounds excludes the upper bound, so any entry in the array
                // can be picked.
                string chatMessage = GinRummyTexts.GspRandomIMReadyChatStrings[UnityEngine.Random.Range(0, maxRandom)];
                opponentReadyTextChatSignal.Dispatch(chatMessage);
                opponentReady = true;
            }
        }
    }
    #endregion
}
