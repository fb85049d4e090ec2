/*
 * Drives the private-table creation panel that opens from a carousel card. DisplayCreateTableUI
 * flips the card to show the panel and reads the current feature state. OnCreateButtonPressed
 * parses the bet, then in order sends locked players to a balloon view, sends players short of
 * chips to the coin shop, or dispatches a friends request and a create request for the room that
 * fits the bet. The private_table feature data in userModel sets the state to WEEKLY, PERMANENT,
 * TRIAL or LOCKED. On enable, a once-per-second coroutine counts down trial or weekly time in the
 * room name label until the state falls back to LOCKED.
 */
using net.fendenor.ginrummy.analytics;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using Wellezo.GinRummyPlus.Analytics;
using System;

namespace net.fendenor.ginrummy
{
    public class CreatePrivateTableController : AbstractCreateTableController
    {
        [Inject]
        public LobbyCreatePrivateTableRequestSignal lobbyCreatePrivateTableRequestSignal { get; set; }

        [Inject]
        public PrivateTableUnlockedSignal privateTableUnlockedSignal { get; set; }

        [Inject]
        public GetFriendsRequestSignal getFriendsRequestSignal { get; set; }

        [Inject]
        public HidePrivateTableUISignal hidePrivateTableUiSignal { get; set; }

        [Inject]
        public PurchaseAnalytics purchaseAnalytics { get; set; }

        /// <summary>
        /// Set by DisplayCreateTableUI, so Reset only resets the flip animation after the panel has
        /// been shown.
        /// </summary>
        private bool initialized;

        public enum FeatureState
        {
            WEEKLY,
            PERMANENT,
            TRIAL,
            LOCKED
        }

        public enum TrialType
        {
            SEVEN_DAYS = 2,
            FIFTEEN_DAYS = 3,
            THIRTY_DAYS = 4
        }

        [SerializeField]
        private PlayWithFriendsBalloonView balloonView;

        private FeatureState featureState;
        private IEnumerator countdownCoroutine;
        private Action featureUpdateAction;

        public FeatureState State
        {
            get
            {
                return featureState;
            }
        }

        protected override void Start()
        {
            base.Start();

            gameTypeSlider.value = 0;
            finishTypeSlider.value = 0;
            // Built once and reused, so RemoveListener can find the same delegate; when an unlock
            // arrives it re-reads the state and shows the panel again.
            featureUpdateAction = () =>
            {
                DefineState();
                gameObject.SetActive(true);
            };
        }

        protected override void Awake()
        {
            base.Awake();
            // Registered in Awake and released in OnDestroy, so a hide request closes this panel
            // for as long as it exists.
            hidePrivateTableUiSignal.AddListener(Close);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            hidePrivateTableUiSignal.RemoveAllListeners();
            privateTableUnlockedSignal.RemoveListener(featureUpdateAction);
        }

        protected override void InitializeUIFields()
        {
            // Copied before the base call, so the lobby's bet limits are already in place when it
            // runs.
            minBet = lobbyModel.minBet;
            maxBet = lobbyModel.maxBet;
            base.InitializeUIFields();
        }

        public void DisplayCreateTableUI(CarouselItem item, Action callback)
        {
            initialized = true;
            lobbyModel.IsCreateTableViewActive = true;

            InitializeUIFields();
            item.CarouselMoved();

            // The completion callback puts the card in its front state and then runs the caller's
            // callback.
            createTableAnimation.Initialize(coroutineRunner, item.gameObject, gameObject, null, () =>
            {
                item.InFront();
                callback();
            });
            createTableAnimation.TurnCardBack(true);
            DefineState();
        }

        public void OnFinishTypePointerUp()
        {
            var val = finishTypeSlider.value;
            // Snaps the slider to one end: 0.49 becomes 0 and 0.5 becomes 1, and the handle shows
            // the matching entry of typesArray.
            if (val < 0.5f)
            {
                finishTypeSlider.value = 0;
            }
            else
            {
                finishTypeSlider.value = 1;
            }
            finishTypeHandleLabel.text = typesArray[(int)finishTypeSlider.value];
        }

        public void OnCancelButtonPressed()
        {
            Close();
        }

        public void Close()
        {
            lobbyModel.IsCreateTableViewActive = false;
            // The card flips back only while cancel is still enabled, and cancel is disabled right
            // after.
            if (cancelButton.IsEnabled)
            {
                createTableAnimation.TurnCardFront();
                cancelButton.Disable();
            }
            if (createButton.IsEnabled)
            {
                createButton.Disable();
            }
        }

        public bool HandleBackButtonPress()
        {
            // Returns true when the back press cancelled the active panel, and false when the
            // panel is hidden.
            if (gameObject.activeInHierarchy)
            {
                OnCancelButtonPressed();
                return true;
            }
            return false;
        }

        public void OnCreateButtonPressed()
        {
            // Cleared before validation, so it is false even when the bet text fails to parse and
            // the method returns.
            lobbyModel.IsCreateTableViewActive = false;

            long bet;
            if (!TryParsingBet(betInputField.text, out bet))
            {
                return;
            }

            var data = new PrivateTableEventData();
            data.gin_type = finishTypeSlider.value == 1 ? "gin" : "knock_gin";
            // Locked players get the balloon instead and the panel hides; removing before adding
            // keeps featureUpdateAction registered once, however often this runs.
            if (featureState == FeatureState.LOCKED)
            {
                balloonView.gameObject.SetActive(true);
                gameObject.SetActive(false);
                privateTableUnlockedSignal.RemoveListener(featureUpdateAction);
                privateTableUnlockedSignal.AddListener(featureUpdateAction);
                return;
            }

            // Checked before the chip balance. Both shortfall paths record the same purchase
            // context and differ only in the shop entry point passed to BuyCoinsView.
            if (NOT_ENOUGH_COINS_TEXT.Equals(betAmountText.text))
            {
                userModel.purchaseModel = new PurchaseModel("create_table", purchaseAnalytics.GetParamsFormatted("private", bet.ToString()), "not_enough"); 

                BuyCoinsView.PresentBuyCoinsView("NotEnoughChipsCreatePrivateMin");
                return;
            }

            if (userModel.user.chips < bet)
            {
                userModel.purchaseModel = new PurchaseModel("create_table", purchaseAnalytics.GetParamsFormatted("private", bet.ToString()), "not_enough");
                BuyCoinsView.PresentBuyCoinsView("NotEnoughChipsCreatePrivateCustom");
                return;
            }

            var request = new CreateTableRequest();
            request.bet = bet;
            // The slider value is cast to int to index the game type.
            request.gameType = gameTypeArray[(int)gameTypeSlider.value];
            request.isPrivate = true;
            request.isOnlyGin = finishTypeSlider.value == 1;

            var roomAppropriateForBet = FindRoom(bet);
            // The friends request is dispatched just before the create request.
            getFriendsRequestSignal.Dispatch();
            lobbyCreatePrivateTableRequestSignal.Dispatch((int)roomAppropriateForBet.roomId, request);
        }

        public void Reset()
        {
            if (initialized)
            {
                initialized = false;
                createTableAnimation.Reset();
            }
        }

        private Room FindRoom(long bet)
        {
            // Starts from the first room and switches only to a room whose limits include the bet
            // and whose minBet is higher than the current choice. With rooms 100–1000, 500–5000
            // and 1000–10000, a bet of 1000 fits all three and the last is chosen. A bet of 50000
            // fits none, so the first room is returned.
            var roomAppropriateForBet = lobbyModel.Rooms[0];
            foreach (var room in lobbyModel.Rooms)
            {
                if (bet <= room.maxBet && bet >= room.minBet)
                {
                    if (room.minBet > roomAppropriateForBet.minBet)
                    {
                        roomAppropriateForBet = room;
                    }
                }
            }
            return roomAppropriateForBet;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The state is re-read each time the panel is enabled. Only TRIAL and WEEKLY run a
            // countdown; PERMANENT and LOCKED show the plain title.
            DefineState();
            switch (featureState)
            {
                case FeatureState.TRIAL:
                    StartTrialCountdown();
                    break;
                case FeatureState.WEEKLY:
                    StartWeeklyCountdown();
                    break;
                default:
                    roomNameText.text = "PRIVATE TABLE";
                    break;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Stops the countdown so it stops writing to the label while the panel is hidden;
            // OnEnable starts a fresh one.
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
            }
        }

        private void DefineState()
        {
            var privateTable = userModel.features.private_table;
            // An active feature with countdown 0 is permanent, and a nonzero countdown makes it
            // weekly; otherwise an active trial wins over locked.
            if (privateTable.active)
            {
                if (privateTable.countdown == 0)
                {
                    featureState = FeatureState.PERMANENT;
                }
                else
                {
                    featureState = FeatureState.WEEKLY;
                }
            }
            else if (privateTable.trial.active)
            {
                featureState = FeatureState.TRIAL;
            }
            else
            {
                featureState = FeatureState.LOCKED;
            }
        }

        private void StartTrialCountdown()
        {
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
            }

            var privateTable = userModel.features.private_table;
            // Remaining time is the stored countdown minus the seconds since the feature
            // timestamp: a 3600-second trial stamped 600 seconds ago leaves 3000 seconds, shown as
            // "Trial ends in 00:50:00".
            var elapsedTime = DateTime.Now - privateTable.timestamp;

            var countdown = privateTable.trial.countdown - (long)elapsedTime.TotalSeconds;
            Func<TimeSpan, string> timertextFormat = (t) =>
            {
                return string.Format("Trial ends in {0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);
            };
            countdownCoroutine = UpdateTimerText(countdown, timertextFormat);
            StartCoroutine(countdownCoroutine);
        }

        private void StartWeeklyCountdown()
        {
            if (countdownCoroutine != null)
            {
                StopCoroutine(countdownCoroutine);
            }

            var privateTable = userModel.features.private_table;
            var elapsedTime = DateTime.Now - privateTable.timestamp;

            var countdown = privateTable.countdown - (long)elapsedTime.TotalSeconds;
            // Above a day the label counts whole days plus one, so 2 days 5 hours reads "Expires
            // in 3 days"; under a day it shows hours, minutes and seconds.
            Func<TimeSpan, string> timertextFormat = (t) => (t.Days > 0)
                ? string.Format("Expires in {0} days", t.Days + 1)
                : string.Format("Expires in {0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);

            countdownCoroutine = UpdateTimerText(countdown, timertextFormat);
            StartCoroutine(countdownCoroutine);
        }

        private IEnumerator UpdateTimerText(long remainingSeconds, Func<TimeSpan, string> format)
        {
            // Counts down one second per wait; a start value of zero or less skips the loop and
            // locks at once.
            while (remainingSeconds > 0)
            {
                var time = TimeSpan.FromSeconds(remainingSeconds);
                roomNameText.text = format(time);
                yield return new WaitForSeconds(1);
                remainingSeconds -= 1;
            }
            countdownCoroutine = null;
            roomNameText.text = "PRIVATE TABLE";
            // Running out sets LOCKED, so a create attempt before the state is next re-read shows
            // the balloon.
            featureState = FeatureState.LOCKED;
        }

        /// <summary>
        /// Serializable analytics payload whose gin_type is set to "gin" or "knock_gin".
        /// </summary>
        [Serializable]
        public class PrivateTableEventData : CustomEventData
        {
            public string gin_type;
        }
    }
}
