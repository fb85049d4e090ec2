/*
 * Drives the public create-table card for one lobby room. DisplayCreateTableUI stores the room,
 * sets up and flips createTableAnimation, and loads the room's bet limits before the base class
 * builds the fields. OnCreateButtonPressed checks the typed bet. If the bet text shows the
 * not-enough message or the bet is above the player's chips, it opens the coin shop. Otherwise it
 * sends a friends request and then a lobby create-table request for the room. Cancel and the back
 * button flip the card back, Reset undoes the animation only after a display, and enable/disable
 * mirror the view's visibility into lobbyModel.
 */
using System;
using UnityEngine;
using strange.extensions.mediation.impl;
using net.fendenor.gaminglib.util;
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy
{
    public class CreateTableController : AbstractCreateTableController
    {
        [Inject] public LobbyCreateTableRequestSignal lobbyCreateTableRequestSignal { get; set; }
        [Inject] public GetFriendsRequestSignal      getFriendsRequestSignal      { get; set; }
        [Inject] public PurchaseAnalytics            purchaseAnalytics            { get; set; }

        [SerializeField] private InfoBubble finishTypeInfoBubble;

        private LobbyRoom currentRoom;
        private bool      initialized;

        protected override void Start()
        {
            base.Start();
            gameTypeSlider.value = 0;
        }

        /// <summary>
        /// This needs currentRoom, which only DisplayCreateTableUI assigns. The bet limits are set
        /// before the base call so they are already in place when the base implementation runs.
        /// </summary>
        protected override void InitializeUIFields()
        {
            roomNameText.text = currentRoom.name.ToUpper();
            minBet            = currentRoom.Model.minBet;
            maxBet            = currentRoom.Model.maxBet;

            base.InitializeUIFields();
        }

        public void DisplayCreateTableUI(LobbyRoom room, Action callback)
        {
            // This flag records that the animation has been set up, so Reset touches
            // createTableAnimation only after at least one display.
            initialized  = true;
            currentRoom  = room;
            currentRoom.CarouselMoved();

            // The lambda handed to the animation brings the room card to the front before running
            // the caller's callback.
            createTableAnimation.Initialize(coroutineRunner, room.gameObject, gameObject, null, () =>
            {
                room.InFront();
                callback();
            }
            );
            createTableAnimation.TurnCardBack(false);
            
            InitializeUIFields();
        }

        public void OnFinishTypePointerUp()
        {
            // While the bubble is already active, a repeated pointer-up does nothing, so two
            // ShowInfo coroutines never run over each other.
            if (!finishTypeInfoBubble.gameObject.activeSelf)
            {
                finishTypeInfoBubble.gameObject.SetActive(true);
                StartCoroutine(finishTypeInfoBubble.ShowInfo());
            }
        }

        public void OnCancelButtonPressed()
        {
            // Each button is disabled only while it is enabled, so a second cancel press does not
            // flip the card again.
            if(cancelButton.IsEnabled)
            {
                createTableAnimation.TurnCardFront();
                cancelButton.Disable();
            }
            if(createButton.IsEnabled)
            {
                createButton.Disable();
            }
        }

        public bool HandleBackButtonPress()
        {
            // Returning true tells the caller the back press was used; it is used only while this
            // view is active in the hierarchy.
            if(gameObject.activeInHierarchy)
            {
                OnCancelButtonPressed();
                return true;
            }
            return false;
        }
        
        public void Reset()
        {
            if (initialized)
            {
                initialized = false;
                createTableAnimation.Reset();   
            }
        }

        public void OnCreateButtonPressed()
        {
            long bet;
            // When the bet text does not parse, the method returns without any message or request.
            if(!TryParsingBet(betInputField.text, out bet))
            {
                return;
            }
            // Setting purchaseModel before opening the shop tags the purchase as coming from
            // create_table, with the room name and the bet.
            if(NOT_ENOUGH_COINS_TEXT.Equals(betAmountText.text))
            {
                userModel.purchaseModel = new PurchaseModel("create_table", purchaseAnalytics.GetParamsFormatted(currentRoom.Model.name, bet.ToString()),"not_enough");
                BuyCoinsView.PresentBuyCoinsView("NotEnoughChipsCreatePublicMin");
                return;
            }

            // This checks against the real balance. For example, with 500 chips and a bet of 1000,
            // the custom-bet variant of the shop opens.
            if(userModel.user.chips < bet)
            {
                userModel.purchaseModel = new PurchaseModel("create_table", purchaseAnalytics.GetParamsFormatted(currentRoom.Model.name, bet.ToString()),"not_enough");
                BuyCoinsView.PresentBuyCoinsView("NotEnoughChipsCreatePublicCustom");
                return;
            }

            CreateTableRequest createTableRequest = new CreateTableRequest();
            createTableRequest.bet = bet;
            // The cast truncates the slider value, so a value of 1 picks gameTypeArray[1].
            createTableRequest.gameType = gameTypeArray[(int) gameTypeSlider.value];
            createTableRequest.isPrivate = false;
            createTableRequest.isOnlyGin = false;

            // The friends request is dispatched before the create-table request. The room id is
            // narrowed to int for the signal.
            getFriendsRequestSignal.Dispatch();
            lobbyCreateTableRequestSignal.Dispatch((int)currentRoom.Model.roomId, createTableRequest);
        }

        protected override void OnEnable()
        {
            lobbyModel.IsCreateTableViewActive = true;
        }

        protected override void OnDisable()
        {
            // Hiding the bubble on disable means it starts closed the next time the view opens, so
            // the pointer-up guard can show it again.
            finishTypeInfoBubble.gameObject.SetActive(false);
            lobbyModel.IsCreateTableViewActive = false;
        }

    }
}
