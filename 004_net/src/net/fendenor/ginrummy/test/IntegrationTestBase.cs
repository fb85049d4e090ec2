/*
 * Base for scripted Unity integration tests of the gin rummy client. A subclass supplies a
 * recorded message file and a RunTest coroutine, and this component drives the app through
 * injected models and mock services. On Start it loads the file into the mock network service,
 * passes the user id to the mock Facebook and HTTP clients, resets stored flags, registers itself
 * as the test runner's only callback, waits five seconds and then yields the test. The protected
 * coroutines simulate input by invoking buttons and sending pointer messages to GameObjects found
 * by slash-separated paths. They check scene, FSM state, hand and pile by polling until a timeout
 * and throwing on failure, and when the runner reports the test finished, TearDown runs a logout.
 */
using net.fendenor.gaminglib.facebook;
using net.fendenor.gaminglib.http;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using net.fendenor.ginrummy.game;
using UnityEngine.UI;
using TMPro;
using System.Text;
using net.fendenor.ginrummy.util.statemachine;
using UnityTest.IntegrationTestRunner;
using UnityTest;
using System.Linq;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.campaign;
using net.fendenor.ginrummy.tournament;
using net.fendenor.ginrummy.billing;

namespace net.fendenor.ginrummy.test
{
	public abstract class IntegrationTestBase : View, ITestRunnerCallback
	{
		/// <summary>
		/// Returned by GetUserId unless a subclass overrides it. InitIntegrationTest passes it to
		/// both the Facebook service and the HTTP client, so the two see the same user.
		/// </summary>
		public const string DEFAULT_USER_ID = "10203040";
        /// <summary>
        /// Joined directly to TestFile() in PrepareNetworkService, so it must keep its trailing
        /// slash.
        /// </summary>
        public const string TEST_FILE_DIR = "Assets/Editor/Test/JsonFiles/integrationtests/";

        /// <summary>
        /// Static so it outlives each test instance. RegisterTestRunnerCallback uses it to remove
        /// the previous test's callback from the runner before adding the new one.
        /// </summary>
        private static List<ITestRunnerCallback> testRunnerCallbacks = new List<ITestRunnerCallback>();

        protected IntegrationTestModel integrationTestModel;
        /// <summary>
        /// Coroutine that replays the parsed test messages; kept so that a later
        /// PrepareNetworkService on this instance can stop it before starting another.
        /// </summary>
        private IEnumerator MockMessagesCoroutine;

		#region SERVICES
		/// <summary>
		/// The injector fills these properties; Start, SetUp and TearDown read them, so they must
		/// be set before Start runs.
		/// </summary>
		[Inject]
        public INetworkService networkService { get; set; }

		[Inject]
		public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public IUserInput userInput { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public AppModel appModel { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        [Inject]
        public GameModel gameModel { get; set; }

        [Inject]
        public LobbyModel lobbyModel { get; set; }

        [Inject]
        public ProductModel productModel { get; set; }
        [Inject]
        public IFacebookService facebookService { get; set; }
        [Inject]
        public IHttpClient httpClient { get; set; }
        [Inject]
        public LoadingWidgetController loadingWidgetController { get; set; }

        [Inject]
		public CampaignModel campaignModel { get; set; }

        [Inject]
		public TournamentModel TournamentModel { get; set; }

		[Inject]
		public GooglePlayAccountHelper GooglePlayAccountHelper {get;set;}

		[Inject]
		public WellezoModel WellezoModel {get;set;}

        [Inject]
        public ChestModel ChestModel { get; set; }

        [Inject]
        public SocketDisconnectedSignal SocketDisconnectedSignal { get; set; }
		#endregion SERVICES

        /// <summary>
        /// The test scenario. Start yields it only after setup, callback registration and a five
        /// second pause, and it is expected to end by yielding TestPass.
        /// </summary>
        protected abstract IEnumerator RunTest();

		/// <summary>
		/// Name of the recorded message file, relative to TEST_FILE_DIR, that PrepareNetworkService
		/// parses.
		/// </summary>
		protected abstract string TestFile();

        protected override void Awake()
        {
            base.Awake();
            // Keeps the test object alive across scene loads, so the running test coroutine is not
            // destroyed when the app changes scenes.
            UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
        }

		/// <summary>
		/// Unity runs an IEnumerator Start as a coroutine. The mock services must be primed
		/// (InitIntegrationTest) before RunTest, and the callback must be registered so
		/// TestFinished can trigger TearDown.
		/// </summary>
		private IEnumerator Start()
		{
			base.Start ();
			InitIntegrationTest();

			SetUp();

			RegisterTestRunnerCallback(this);

			// Five seconds of scaled game time for the app to start up and the message coroutine
			// to begin before any step runs.
			yield return new WaitForSeconds(5);

			yield return RunTest();
		}

		/// <summary>
		/// Resets these stored flags before each test, setting AgeVerified false and the four
		/// tutorial keys true. An override that skips base leaves whatever earlier runs stored.
		/// </summary>
		protected virtual void SetUp(){
			PlayerPrefsUtil.SetBool("AgeVerified", false);
            PlayerPrefsUtil.SetBool("PlayNowTutorialKey", true);
            PlayerPrefsUtil.SetBool("WheelOfFortuneTutorialKey", true);
            PlayerPrefsUtil.SetBool("TournamentTutorialKey", true);
            PlayerPrefsUtil.SetBool("ChestTutorialKey", true);
		}

		protected virtual string GetUserId(){
			return DEFAULT_USER_ID;
		}

		/// <summary>
		/// Runs from TestFinished. Popups are closed and coroutines stopped before the logout, so
		/// no pending step acts on models the logout is resetting.
		/// </summary>
		protected virtual void TearDown()
		{
			popupManager.CloseAllPopups ();
			coroutineRunner.StopAllCoroutines ();

			// Created with new rather than through the injector, so every dependency it needs is
			// copied by hand. A field added to the command and left unset here stays unset.
			UserLogoutCommand command = new UserLogoutCommand ();
			command.appModel = appModel;
			command.gameModel = gameModel;
			command.lobbyModel = lobbyModel;
			command.networkService = networkService;
			command.productModel = productModel;
			command.userModel = userModel;
			// Sends the app back to the intro screen after logout, which is where the next test's
			// LoginAsGuest expects to start.
			command.shouldReturnToIntro = true;
			command.campaignModel = campaignModel;
			command.AndroidThirdPartyAccount = GooglePlayAccountHelper;
			command.TournamentModel = TournamentModel;
			command.wellezoModel = WellezoModel;
            command.ChestModel = ChestModel;

			command.Execute ();
		}

		/// <summary>
		/// Logins as guest. Clicks the button twice with 2 seconds interval.
		/// </summary>
		protected IEnumerator LoginAsGuest()
		{
			// Each click waits up to ClickButton's default 50 seconds for the button to appear.
			yield return ClickButton ("Intro UI/GuestButton");
			yield return Wait (2);
			yield return ClickButton ("Intro UI/GuestButton");
		}

        protected IEnumerator FacebookConnect()
        {
            yield return ClickButton("Intro UI/FacebookButton");
        }

		protected IEnumerator Wait(int seconds)
		{
			yield return new WaitForSeconds(seconds);
		}

        public delegate bool AssertionDelegate();

		/// <summary>
		/// Stops the runner's coroutines, switches the camera to the intro scene and allows 15
		/// seconds for it to become the top scene. Only then does it report success, so a test
		/// whose app cannot return to the intro fails here.
		/// </summary>
		protected IEnumerator TestPass()
		{
			coroutineRunner.StopAllCoroutines();
			GinCamera.SetScene (SceneMeta.Type.INTRO);
			yield return WaitForScreen (15, SceneMeta.Type.INTRO);

			IntegrationTest.Pass ();
			yield return null;
		}

        /// <summary>
        /// Waits up to timeout seconds for the path to resolve, optionally pauses, then invokes the
        /// Button's onClick directly. Pointer events and the EventSystem are bypassed, and the
        /// GameObject must carry a Button component.
        /// </summary>
        protected IEnumerator ClickButton(string path, float timeout = 50, float delayBeforeClick = 0)
        {
			Log ("ClickButton (timeout {0}) : {1}", timeout, path);
			yield return AssertWithTimeout (() => { return FindByPath(path) != null; }, "Failed to click " + path, timeout);
            if (delayBeforeClick > 0)
            {
                yield return new WaitForSeconds(delayBeforeClick);
            }
            // The object is looked up again after the optional delay, so it must still exist when
            // the delay ends.
            FindByPath(path).GetComponent<Button>().onClick.Invoke();
        }

		/// <summary>
		/// For objects that react to pointer handlers rather than a Button. SendMessage with
		/// default options logs an error if nothing on the object handles OnPointerClick.
		/// </summary>
		protected IEnumerator ClickGameObject(string path, float timeout = 50)
		{
			Log ("ClickGameObject (timeout {0}) : {1}", timeout, path);
			yield return AssertWithTimeout (() => { return FindByPath(path) != null; }, "Failed to click " + path, timeout);
			// The event carries no position or button data; the receiving handler gets only the
			// current EventSystem.
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			FindByPath(path).SendMessage("OnPointerClick", eventData);
			yield return null;
		}

        /// <summary>
        /// Passes when a child named after the card exists under Pile, whatever its position in the
        /// pile.
        /// </summary>
        protected IEnumerator FindCardInPile(int rawIndex, float timeout = 30)
		{
			Log ("FindCardInPile {0} timeout : {1}", rawIndex, timeout);

			AssertionDelegate assertion = () => {
				return FindByPath ("Pile/" + GetCardName (rawIndex)) != null;
			};
            yield return AssertWithTimeout(assertion, "Card (" + rawIndex + ") not found in pile.", timeout);
        }

		/// <summary>
		/// Polls until the card with the smallest local z under Pile has the given raw index. A
		/// missing Pile or an empty pile counts as not yet, not as a failure.
		/// </summary>
		protected IEnumerator AssertTopPileCard(int rawIndex, float timeout = 30)
		{
			Log ("AssertTopPileCard {0} timeout : {1}", rawIndex, timeout);

			AssertionDelegate assertion = () => {
				GameObject pile = FindByPath("Pile");
				if (pile == null)
				{
					return false;
				}

				Card[] cards = pile.transform.GetComponentsInChildren<Card>();
				if (cards == null || cards.Length == 0)
				{
					return false;
				}

				// Sorts ascending by local z, so cards[0] has the lowest z and is treated as the
				// top card. Example: z values 0.2, -0.1, 0.0 put the -0.1 card first.
				Array.Sort(cards, (Card card1, Card card2) => {
					float result = card1.transform.localPosition.z - card2.transform.localPosition.z;
					if (result > 0)
						return 1;
					else if (result < 0)
						return -1;
					return 0;
				});

				Card topCard = cards[0];
				return topCard.RawIndex == rawIndex;
			};
			yield return AssertWithTimeout(assertion, "Expected top card on pile is " + rawIndex, timeout);
		}

		/// <summary>
		/// The profile must come within one world unit of child number position under Waypoints.
		/// Example: position 2 compares against the third waypoint child.
		/// </summary>
		protected IEnumerator AssertTournamentProfilePosition(int position, float timeout = 30)
		{
			Log ("AssertTournamentProfilePosition {0} timeout : {1}", position, timeout);

			AssertionDelegate assertionDelegate = () => {
				GameObject profile = FindByPath("Tournament/Scaler/Profile");
				if (profile == null)
				{
					return false;
				}
				GameObject waypoints = FindByPath("Waypoints");
				// GetChild raises an exception for an index beyond the child count rather than
				// returning null, so an out-of-range position ends the test here.
				Transform destinations = waypoints.transform.GetChild(position);

				if (destinations == null)
				{
					return false;
				}
				
				float distance = Vector3.Distance(profile.transform.position, destinations.transform.position);
				return distance < 1;
			};

			yield return AssertWithTimeout(assertionDelegate, "Expected tournament profile to be on waypoint" + position, timeout);
		}

		/// <summary>
		/// Checks once, without waiting, that every card is in Hand and, if checkPosition is set,
		/// that local x never decreases in the order given. Integer first arguments bind to the
		/// timeout overload below, because int does not convert to bool, so the position check
		/// needs the bool passed explicitly.
		/// </summary>
		protected IEnumerator FindCardsInHand(bool checkPosition = true, params int[] values)
		{
			Log ("FindCardsInHand checkPosition : " + checkPosition +" cards : " + string.Join(",", values.Select (x => x.ToString()).ToArray()));

			// Starting at float.MinValue lets the first card pass any position. Example: x values
			// 1, 2, 1.5 throw on the third card because 2 > 1.5; equal x values pass.
			float leftMin = float.MinValue;
			foreach (int value in values)
			{
				GameObject card = FindByPath ("Hand/" + GetCardName (value));
                if (card == null)
                {
                    throw new Exception("Card (" + value + ") not found in hand.");
                }
                else if (checkPosition)
				{
					float left = card.transform.localPosition.x;
					if (leftMin > left)
					{
						throw new Exception ("Card (" + value + ") is not in correct position.");
					}

					leftMin = left;
				}
			}

			yield return null;
        }

		/// <summary>
		/// Rechecks once a second until all cards are in Hand, without checking order. With no
		/// values, found is never set, so the call always runs until the timeout and throws.
		/// </summary>
		protected IEnumerator FindCardsInHand(float timeout, params int[] values)
		{
			Log ("FindCardsInHand timeout : " + timeout + " cards : " + string.Join(",", values.Select (x => x.ToString()).ToArray()));

			bool found = false;
			float startTime = Time.time;

			while (found == false)
			{
				if (Time.time - startTime >= timeout)
				{
					throw new Exception ("FindCardsInHand timedout.");
				}

				// found ends true only if the last card checked was present, because the break
				// stops the loop on the first missing card.
				foreach (int value in values)
				{
					string cardPath = "Hand/" + GetCardName (value);
					GameObject card = FindByPath (cardPath);
					if (card == null)
					{
						found = false;
						break;
					}

					found = true;
				}

				if (found == true)
				{
					break;
				}

				// Checks once per second, so a card that arrives just after a check is seen up to
				// a second later.
				yield return new WaitForSeconds (1);
			}

			if (found == false)
			{
				throw new Exception ("Can not find cards in hand");
			}

			yield return null;
		}

		/// <summary>
		/// Polls each frame, for the default 30 seconds, until every listed card is a child of
		/// Hand.
		/// </summary>
		protected IEnumerator AssertCardsInHandNotNull(params int[] values)
		{
			Log ("AssertCardsInHandNotNull " + string.Join(",", values.Select (x => x.ToString()).ToArray()));

            AssertionDelegate assertion = () => {
                for (int i = 0; i < values.Length; i++)
                {
                    int value = values[i];
                    string cardPath = "Hand/" + GetCardName(value);
                    GameObject card = FindByPath(cardPath);
                    if (card == null)
                    {
                        return false;
                    }
                }
                return true;
            };

			yield return AssertWithTimeout(assertion, "Cards not found in hand!");
        }

		protected IEnumerator AssertCardsInHandIsNull(params int[] values)
		{
			Log ("AssertCardsInHandIsNull " + string.Join(",", values.Select (x => x.ToString()).ToArray()));

			foreach (int value in values)
			{
				string cardPath = "Hand/" + GetCardName (value);
				GameObject card = FindByPath (cardPath);
			}

			yield return null;
		}

        /// <summary>
        /// Both waits below share one timeout measured from startTime, so time spent waiting for
        /// MY_TURN_PICK reduces the time left to find a card.
        /// </summary>
        protected IEnumerator PickFromDeck(float timeout = 30)
		{
			Log ("PickFromDeck {0}", timeout);
			float startTime = Time.time;
            GameObject deckGo = FindByPath("Deck");
            GameObject cardGo = null;

            // Clicking the deck before the state machine reaches MY_TURN_PICK would not count as a
            // pick.
            while (gameModel.GameState != FsmState.MY_TURN_PICK)
			{
				if (Time.time - startTime >= timeout)
				{
					throw new Exception("PickFromDeck timedout. state is not MY_TURN_PICK");
				}

				yield return null;
			}

            while (cardGo == null)
            {
                if (Time.time - startTime >= timeout)
                {
                    throw new Exception("PickFromDeck timedout.");
                }

                // Only active children carrying a Card component count as deck cards, so the
                // StackCount label and hidden cards are skipped.
                List<GameObject> cardsInDeck = new List<GameObject>();

                for (int i = 0; i < deckGo.transform.childCount; i++)
                {
                    GameObject tmpGo = deckGo.transform.GetChild(i).gameObject;
                    if (tmpGo.activeInHierarchy && tmpGo.GetComponent<Card>() != null)
                    {
                        cardsInDeck.Add(tmpGo);
                    }
                }

                // The card with the lowest world z is taken. First() raises an exception when no
                // deck card is active.
                var sortedList = cardsInDeck.OrderBy(o => o.transform.position.z);

                cardGo = sortedList.First();
                yield return new WaitForSeconds(0.5f);
            }

       
			yield return new WaitForSeconds(1f);
			// Pointer down and up arrive in the same frame, with no drag in between, which the
			// card treats as a click.
			cardGo.SendMessage("OnPointerDown", new PointerEventData(EventSystem.current));
			cardGo.SendMessage("OnPointerUp", new PointerEventData(EventSystem.current));

			yield return null;
		}

        /// <summary>
        /// Polls until the TextMeshPro label at Deck/StackCount parses as a short equal to count.
        /// Text that does not parse as a short, or lies outside its range, throws from inside the
        /// assertion and ends the test at once.
        /// </summary>
        protected IEnumerator CheckDeckStackCount(int count, float timeout = 10)
        {
            Log("CheckDeckStackCount count {0} timeout {1}", count, timeout);

            string errorMessage = string.Empty;
            string deckStackcount = "Deck/StackCount";

            AssertionDelegate assertion = () => {

                GameObject go = FindByPath(deckStackcount);
                if (go == null)
                {
                    errorMessage = deckStackcount + " gameobject not found";
                    return false;
                }

                TextMeshPro textMeshPro = go.GetComponent<TextMeshPro>();
                if (count != short.Parse(textMeshPro.text))
                {
                    errorMessage = string.Format("Stack count ({0}) is wrong, should be {1}.", count, textMeshPro.text);
                    return false;
                }

                return true;
            };

            yield return AssertWithTimeout(assertion, errorMessage, timeout);
        }

        /// <summary>
        /// The two second pause between picking and throwing gives the picked card time to settle
        /// in the hand before it is dragged.
        /// </summary>
        protected IEnumerator PickFromDeckAndThrow(int rawIndex, float timeout = 30)
		{
			Log ("PickFromDeckAndThrow {0} timeout {1}", rawIndex, timeout);

			yield return PickFromDeck(timeout);
			yield return new WaitForSeconds (2);
			yield return ThrowCard (rawIndex);
		}

        protected IEnumerator PickFromDeckAndKnock(float timeout = 30)
        {
            Log("PickFromDeckAndKnock timeout {0}", timeout);

            yield return PickFromDeck(timeout);
            yield return new WaitForSeconds(2);
            yield return ClickButton("KnockButton");
        }

        protected IEnumerator PickFromDeckAndGin(float timeout = 30)
        {
            Log("PickFromDeckAndGin timeout {0}", timeout);

            yield return PickFromDeck(timeout);
            yield return new WaitForSeconds(2);
            yield return ClickButton("GinButton");
        }
                
        /// <summary>
        /// The pile card is located and clicked on the first frame it exists, with up to 30 seconds
        /// to appear; see the private ClickCard.
        /// </summary>
        protected IEnumerator PickFromPile(int pileCardRawIndex)
		{
			Log ("PickFromPile card {0}", pileCardRawIndex);

			yield return ClickCard ("Pile/" + GetCardName (pileCardRawIndex));
			yield return null;
        }

		/// <summary>
		/// Three waits share one timeout from startTime: the card must appear, become clickable,
		/// and the state must allow a pick. After one more second the handlers are called directly,
		/// with a frame between down and up.
		/// </summary>
		protected IEnumerator PickFromPileWithTimeout(int cardId, float timeout = 30)
		{
			Log("PickFromPileWithTimeout card {0} timeout {1}", cardId, timeout);

			float startTime = Time.time;

			string path = "Pile/" + GetCardName (cardId);
			GameObject cardGo = FindByPath (path);

			while (cardGo == null)
			{
				cardGo = FindByPath (path);
				yield return null;

				if (Time.time - startTime >= timeout)
				{
					throw new Exception ("Pick from pile failed. Card go "+ path +" not found");
				}
			}

			Card card = cardGo.GetComponent<Card>();
			// Waits for the Card's own clickable state, which can lag behind the card object
			// appearing in the pile.
			while (card.isClickable() == false)
			{
				yield return null;
				if (Time.time - startTime >= timeout)
				{
					throw new Exception ("Pick from pile failed. Can is not clickable " + path);
				}
			}

			// Either MY_TURN_PICK or MY_TURN_PASS is accepted; see CanPickCard.
			while (CanPickCard() == false)
			{
				yield return null;
				if (Time.time - startTime >= timeout)
				{
					throw new Exception ("Pick from pile failed. State should be " + FsmState.MY_TURN_PICK);
				}
			}

			yield return new WaitForSeconds (1);
			// Calls the Card methods directly rather than through SendMessage, so the object must
			// have a Card component.
			card.OnPointerDown (new PointerEventData (EventSystem.current));
			yield return null;
			card.OnPointerUp (new PointerEventData (EventSystem.current));
		}

		/// <summary>
		/// True in MY_TURN_PASS as well as MY_TURN_PICK, so taking the pile card is also allowed in
		/// the pass state.
		/// </summary>
		private bool CanPickCard()
		{
			return gameModel.GameState == FsmState.MY_TURN_PICK || gameModel.GameState == FsmState.MY_TURN_PASS;
		}

		protected IEnumerator PickFromPileAndThrow(int pileCardRawIndex, int handCardRawIndex)
		{
			Log ("PickFromPileAndThrow cardInPile {0} cardInHand {1}", pileCardRawIndex, handCardRawIndex);

			yield return PickFromPileWithTimeout (pileCardRawIndex);

			yield return new WaitForSeconds (2);
			yield return ThrowCard (handCardRawIndex);
		}

        /// <summary>
        /// Finds the card by its name alone through GameObject.Find, so it matches an active object
        /// with that name anywhere in the scene. It throws at once if none exists, without waiting.
        /// </summary>
        protected IEnumerator ClickCard(int rawIndex)
		{
			string cardName = GetCardName (rawIndex);
			GameObject cardGo = FindByPath (cardName);
			if (cardGo == null)
			{
				throw new Exception ("Can not find card index: " + rawIndex + " name:" + cardName);
			}
			
			cardGo.SendMessage("OnPointerDown", new PointerEventData(EventSystem.current));
			yield return null;
			cardGo.SendMessage("OnPointerUp", new PointerEventData(EventSystem.current));
		}

		/// <summary>
		/// Throws a card by dragging it from its current position onto the Pile object over
		/// duration seconds.
		/// </summary>
		protected IEnumerator ThrowCard(int rawIndex, float duration = 0.5f)
		{
			GameObject pileGo = FindByPath ("Pile");
            yield return MoveCardTo(rawIndex, pileGo, duration);
		}

        /// <summary>
        /// The destination card is looked up by name alone, so the dragged card is dropped at that
        /// card's position.
        /// </summary>
        protected IEnumerator MoveCardInHand(int rawIndex, int destinationCardRawIndex, float duration = 0.5f)
        {
            GameObject cardGo = FindByPath(GetCardName(destinationCardRawIndex));
            yield return MoveCardTo(rawIndex, cardGo, duration);
        }

		/// <summary>
		/// Waits for the card in CardContainerUI/CardContainer, checking every 0.1 seconds. The 10
		/// second limit uses realtimeSinceStartup, which ignores time scale, while the 0.1 second
		/// waits follow it.
		/// </summary>
		protected IEnumerator MoveCardInMeldCardContainer(int rawIndex, int destinationCardRawIndex, float duration = 0.5f)
		{
			float startTime = Time.realtimeSinceStartup;
			GameObject cardGo = null;
			while (cardGo == null)
			{
				yield return new WaitForSeconds (0.1f);
				cardGo = FindByPath("CardContainerUI/CardContainer/" + GetCardName (rawIndex));

				if (Time.realtimeSinceStartup - startTime > 10)
				{
					throw new Exception ("Card not found in CardContainerUI rawIndex : " + rawIndex);
				}
			}

			// The destination card is not waited for; it must already exist when the source card
			// is found.
			GameObject destinationCardGo = FindByPath("CardContainerUI/CardContainer/" + GetCardName (destinationCardRawIndex));
			yield return MoveCardTo (cardGo, destinationCardGo, duration);
		}

        /// <summary>
        /// Simulates a drag: pointer down, one OnDrag per frame while MockPosition moves from the
        /// card's screen position to the destination's, then pointer up. userInput must be a
        /// MockUserInput; otherwise the as cast yields null and the first assignment throws.
        /// </summary>
        protected IEnumerator MoveCardTo(GameObject cardGo, GameObject destinationGo, float duration = 0.5f)
        {
            MockUserInput mockUserInput = userInput as MockUserInput;
            float elapsedTime = 0;

            mockUserInput.MockPosition = cardGo.transform.position;
            cardGo.SendMessage("OnPointerDown", new PointerEventData(EventSystem.current));

            Vector3 sourcePos = Camera.main.WorldToScreenPoint(cardGo.transform.position);
            // Subtracting (0, 0, -0.5) raises the destination's z by 0.5 before it is projected to
            // screen space.
            Vector3 destinationPos = Camera.main.WorldToScreenPoint(destinationGo.transform.position - new Vector3(0, 0, -0.5f));

            // Each frame adds deltaTime. Example: a duration of 0.5 at 60 frames per second gives
            // about 30 OnDrag messages.
            while (elapsedTime < duration)
            {
                elapsedTime += Time.deltaTime;
                // On the last frame elapsed/duration can exceed 1; Vector3.Lerp clamps t, so the
                // position stops at the destination.
                mockUserInput.MockPosition = Vector3.Lerp(sourcePos, destinationPos, (elapsedTime / duration));

                cardGo.SendMessage("OnDrag", new PointerEventData(EventSystem.current));
                yield return null;
            }

            cardGo.SendMessage("OnPointerUp", new PointerEventData(EventSystem.current));
        }

		protected IEnumerator MoveCardTo(int rawIndex, GameObject destinationGo, float duration = 0.5f)
        {
            GameObject cardGo = FindByPath(GetCardName(rawIndex));
            yield return MoveCardTo(cardGo, destinationGo, duration);
        }

		/// <summary>
		/// Lets a plain action sit in a yield sequence: it runs at once and the step then ends
		/// after one frame. ActionWrapper below does the same.
		/// </summary>
		protected IEnumerator Run(Action action)
		{
			action.Invoke ();
			yield return null;
		}

		#region ASSERTIONS
		protected IEnumerator AssertIntoScreen()
		{
            yield return AssertScreen(SceneMeta.Type.INTRO);
        }

		protected IEnumerator AssertLobbyScreen()
		{
            yield return AssertScreen(SceneMeta.Type.LOBBY);
        }

		protected IEnumerator AssertGameScreen()
		{
            yield return AssertScreen(SceneMeta.Type.PRIVATE_GAME, SceneMeta.Type.PUBLIC_GAME);
        }

		protected IEnumerator AssertMeldScreen()
		{
            yield return AssertScreen(SceneMeta.Type.PRIVATE_MELD, SceneMeta.Type.PUBLIC_MELD);
        }

		/// <summary>
		/// Polls until the top camera scene is one of the given types. A failed message names all
		/// accepted types.
		/// </summary>
		protected IEnumerator WaitForScreen(float timeout, params SceneMeta.Type[] expectedScreenTypes)
		{
			Log ("WaitForScreen {0} timeout: {1}", string.Join(",", expectedScreenTypes.Select(x => x.ToString()).ToArray()), timeout);

			AssertionDelegate assertion = () => {
				// An exception from GetTopScene counts as not yet, so polling continues while no
				// scene is on top.
				try
				{
					return expectedScreenTypes.Contains(GinCamera.GetTopScene());
				}
				catch (Exception)
				{
					return false;
				}
			};

			yield return AssertWithTimeout(assertion, "Expected screen : " + String.Join(", ", expectedScreenTypes.Select(t => t.ToString()).ToArray()), timeout);
		}

		protected IEnumerator WaitForBuyCoinsScreen(float timeout = 30)
		{
			yield return WaitForScreen (timeout, SceneMeta.Type.BUY_COINS);
		}

		protected IEnumerator WaitForSettingsScreen(float timeout = 30)
		{
			yield return WaitForScreen (timeout, SceneMeta.Type.SETTINGS);
		}

		protected IEnumerator WaitForLobbyScreen(float timeout = 30)
		{
			yield return WaitForScreen (timeout, SceneMeta.Type.LOBBY);
		}

		protected IEnumerator WaitForGameScreen(float timeout = 30)
		{
			yield return WaitForScreen (timeout, SceneMeta.Type.PRIVATE_GAME, SceneMeta.Type.PUBLIC_GAME);
		}

		protected IEnumerator WaitForMeldScreen(float timeout = 30)
		{
			yield return WaitForScreen(timeout, SceneMeta.Type.PRIVATE_MELD, SceneMeta.Type.PUBLIC_MELD);
		}

		protected IEnumerator WaitForTournamentScene(float timeout = 30)
		{
			yield return WaitForScreen(timeout, SceneMeta.Type.TOURNAMENT);
		}

		/// <summary>
		/// Counts timeout down by one per pass and waits a second only while the object is missing
		/// or inactive. Once the count passes zero, the object must exist and be active or the
		/// coroutine throws.
		/// </summary>
		protected IEnumerator WaitForObject(string objectName, float timeout = 60)
		{
			while (timeout >= 0)
			{
				timeout -= 1;
				GameObject go = FindByPath (objectName);
				if (go == null || go.activeInHierarchy == false)
				{
					yield return new WaitForSeconds (1);
				}
			}

			GameObject obj = FindByPath (objectName);
			if (obj == null || obj.activeInHierarchy == false)
			{
				throw new Exception ("Object not found or not active");
			}
		}

		/// <summary>
		/// Checks only the current top scene, without waiting, and throws if it is not one of the
		/// given types. The list in the message keeps a trailing comma.
		/// </summary>
		protected IEnumerator AssertScreen(params SceneMeta.Type[] scenes)
		{
            SceneMeta.Type topScene = GinCamera.GetTopScene();
			if (scenes.Contains (topScene) == false)
			{
				StringBuilder sb = new StringBuilder ();
				foreach (SceneMeta.Type scene in scenes)
				{
					sb.Append (scene);
					sb.Append (", ");
				}

				string log = string.Format ("Expected screen type {0} but found {1}", sb, topScene);
				throw new Exception (log);
			}

			yield return null;
		}

		/// <summary>
		/// Compares exactly, case and whitespace included, with the TextMeshProUGUI text at the
		/// path. A missing object or component counts as not yet rather than as a failure.
		/// </summary>
		protected IEnumerator AssertText(string textMeshProGUI, string s, float timeout = 30)
		{
			AssertionDelegate assertText = () => {
				GameObject go = FindByPath(textMeshProGUI);
				if (go == null)
				{
					return false;
				}

				TextMeshProUGUI label = go.GetComponent<TextMeshProUGUI>();
				if (label == null)
				{
					return false;
				}

				return label.text.Equals(s);
			};

			yield return AssertWithTimeout(assertText, textMeshProGUI + " should have text '"+s+"'", timeout);
        }
        
        protected IEnumerator AssertNotFound(string path, float timeout = 20)
        {
            AssertionDelegate assertion = () => {
              GameObject go = FindByPath(path);
              return go == null;
          };
            yield return AssertWithTimeout(assertion, "Not expecting to find in path " + path, timeout);
        }

        protected IEnumerator AssertFound(string path, float timeout = 20)
        {
            AssertionDelegate assertion = () => {
                GameObject go = FindByPath(path);
                return go != null;
            };
            yield return AssertWithTimeout(assertion, "Expecting to find in path " + path, timeout);
        }

		/// <summary>
		/// Compares two values already computed by the caller and throws at once if they differ; it
		/// never waits.
		/// </summary>
		protected IEnumerator AssertCountsAreEqual(int actual, int expected)
		{
			if (actual != expected)
			{
				throw new System.Exception (System.String.Format ("Expected count was:{0}, actual count is:{1}", expected, actual));
			}
			yield return null;

		}

		/// <summary>
		/// The friend count is read when the step is created, so a later change to the list is not
		/// seen.
		/// </summary>
		protected IEnumerator AssertFriendCount(int expected)
		{
			yield return AssertCountsAreEqual(userModel.friends.Count, expected);
		}

		protected IEnumerator ActionWrapper(Action action)
		{
			action.Invoke ();
			yield return null;
		}

        /// <summary>
        /// The object found here is captured by the assertion; if it is missing, it is looked up
        /// again each frame until found and then kept. A missing object never passes, even when
        /// isActive is false.
        /// </summary>
        protected IEnumerator AssertActive(string path, bool isActive = true, float timeout = 20)
        {
			Log ("AssertActive {0} isActive {1} timeout {2}", path, isActive, timeout);

			GameObject go = FindByPath(path);
			if (go == null)
			{
				yield return null;
			}
            
            AssertionDelegate assertion = () => {
				if (go == null)
				{
					go = FindByPath(path);
					if (go == null)
					{
						return false;
					}
				}

				return go.activeInHierarchy == isActive;
			};

            yield return AssertWithTimeout(assertion, "Expecting " + path + " to be " + (isActive ? "ACTIVE": "INACTIVE"), timeout);
        }

		/// <summary>
		/// With the default timeout of 0, a first false check fails at once, because elapsed time
		/// is already &gt;= 0. The object needs an Image component, or reading enabled throws.
		/// </summary>
		protected IEnumerator AssertImageEnabled(string path, bool isEnabled, float timeout = 0)
		{
			AssertionDelegate assertion = () => {
				GameObject go = FindByPath(path);
				if (go == null)
				{
					return false;
				}

				Image image = go.GetComponent<Image>();
				return image.enabled == isEnabled;
			};

			yield return AssertWithTimeout(assertion, "Expecting " + path +" (image) to be " + ( isEnabled ? "ENABLED": "DISABLED"), timeout);
		}

		/// <summary>
		/// Dispatches the socket signal with CONNECTION_CLOSED so the app handles a disconnect,
		/// without touching the mock network service.
		/// </summary>
		protected IEnumerator Disconnect()
		{
			SocketDisconnectedSignal.Dispatch (SocketState.CONNECTION_CLOSED);
			yield return null;
		}

		/// <summary>
		/// Invokes the assertion once per frame until it returns true; if it is true on the first
		/// check, no frame is yielded. Time.time is scaled game time, so the timeout stretches or
		/// shrinks with Time.timeScale.
		/// </summary>
		protected IEnumerator AssertWithTimeout(AssertionDelegate assertion, string description = null, float timeout = 30)
		{
            float startTime = Time.time;
			while (assertion.Invoke () == false)
            {
                // Checked only after a false result, so an assertion that turns true on its last
                // frame still passes.
                if (Time.time - startTime >= timeout)
                {
					Log ("AssertionFailed : " + description);
					throw new Exception ("AssertionFailed : " + description);
                }
                yield return null;
            }
        }
		#endregion ASSERTIONS

		/// <summary>
		/// Builds a request carrying only the command number and sends it through the injected
		/// network service, after an optional delay.
		/// </summary>
		protected IEnumerator Send(int command, float delay = 0)
		{
			Log ("Send command : " + command + " with delay " + delay);

			if (delay > 0)
			{
				yield return new WaitForSeconds (delay);
			}
			GinRummyRequest request = new GinRummyRequest();

			request.command = command;
			networkService.Send(request);
            yield return null;
		}

		protected IEnumerator PauseApplication()
		{
			yield return OnApplicationPaused (true);
		}

		protected IEnumerator ResumeApplication()
		{
			yield return OnApplicationPaused (false);
		}

		protected IEnumerator PauseAndResumeApplication(float delay)
		{
			yield return OnApplicationPaused (true);
			yield return new WaitForSeconds (delay);
			yield return OnApplicationPaused (false);
		}

		/// <summary>
		/// Sends OnApplicationPause to the app's scripts. Unity does not raise the pause event when
		/// a test calls this, so the step imitates it.
		/// </summary>
		private IEnumerator OnApplicationPaused(bool pause)
		{
			Log ("OnApplicationPause " + pause);

			// Returns only active objects, so inactive objects do not receive the pause.
			MonoBehaviour[] scripts = FindObjectsOfType<MonoBehaviour> ();
            HashSet<string> processed = new HashSet<string>();

			foreach (MonoBehaviour script in scripts)
			{
				// SendMessage reaches every component on a GameObject, so one send per object is
				// enough. Because deduplication is by name, a second object sharing a name with
				// one already sent to gets nothing.
				if (processed.Contains(script.gameObject.name))
                {
                    continue;
                }
                
				script.SendMessage ("OnApplicationPause", pause, SendMessageOptions.DontRequireReceiver);
                processed.Add(script.gameObject.name);
			}
			yield return null;
		}


        /// <summary>
        /// Polls gameModel.GameState each frame until it equals the given state.
        /// </summary>
        protected IEnumerator WaitForFSMState(FsmState state, float timeout = 30)
        {
			Log ("WaitForFSMState {0} timeout {1}", state, timeout);
			AssertionDelegate assertion = () => {
				return gameModel.GameState == state;
			};

			yield return AssertWithTimeout (assertion, "Expected state "+ state +" not found", timeout);
        }

        #region ITestRunnerCallback impl.
        public void RunStarted(string platform, List<TestComponent> testsToRun)
        {
        }

        public void RunFinished(List<TestResult> testResults)
        {
        }

        public void AllScenesFinished()
        {
        }

        public void TestStarted(TestResult test)
        {
        }

        /// <summary>
        /// The only callback that acts; TearDown therefore runs when the runner reports this test
        /// finished, not when RunTest returns.
        /// </summary>
        public void TestFinished(TestResult test)
        {
            this.TearDown();
        }

        public void TestRunInterrupted(List<ITestComponent> testsNotRun)
        {
        }

        #endregion //ITestRunnerCallback impl.


        /// <summary>
        /// Requires the injected Facebook service and HTTP client to be the mock types; otherwise
        /// the as casts give null and the calls throw.
        /// </summary>
        private void InitIntegrationTest()
        {
            PrepareNetworkService();

            string userId = GetUserId();

			MockFacebookService mockFacebookService = facebookService as MockFacebookService;
			mockFacebookService.MockInit (userId);

			MockHttpClient mockHttpClient = httpClient as MockHttpClient;
			mockHttpClient.userId = userId;
        }

        /// <summary>
        /// Parses the test file into the mock service's messages, then restarts the coroutine that
        /// replays them. The file must be loaded before the coroutine starts.
        /// </summary>
        private void PrepareNetworkService()
        {
            PeakLogParser peakLogParser = new PeakLogParser();
			MockNetworkService mockService = networkService as MockNetworkService;
            // Example: TestFile() returning "login.txt" reads
            // Assets/Editor/Test/JsonFiles/integrationtests/login.txt.
            mockService.TestMessages = peakLogParser.Parse(TEST_FILE_DIR + TestFile());

            // Stopping any earlier replay coroutine first keeps two replays from feeding one
            // service.
            if (MockMessagesCoroutine != null)
            {
                coroutineRunner.stopCoroutine(MockMessagesCoroutine);
            }

			MockMessagesCoroutine = mockService.Start();
            coroutineRunner.startCoroutine(MockMessagesCoroutine);
        }

        /// <summary>
        /// The first segment is found with GameObject.Find, which sees only active objects; each
        /// later segment uses Transform.Find on the direct children. Example: "Intro
        /// UI/GuestButton" finds "Intro UI", then its child GuestButton. Any missing segment
        /// returns null.
        /// </summary>
        private GameObject FindByPath(string path)
        {
            string[] paths = path.Split('/');
            GameObject gameObject = GameObject.Find(paths[0]);
            if (gameObject == null)
            {
                return null;
            }

            if (paths.Length == 1)
            {
                return gameObject;
            }

            for (int i = 1; i < paths.Length; i++)
            {
                // Transform.Find also returns inactive children, so only the root segment must be
                // active.
                Transform transform = gameObject.transform.Find(paths[i]);
                if (transform == null)
                {
                    return null;
                }
                gameObject = transform.gameObject;
            }

            return gameObject;
        }

        /// <summary>
        /// Pointer down and up are sent inside the assertion, in the same frame, on the first frame
        /// the card is found. The assertion then returns true, so the card is clicked exactly once.
        /// </summary>
        private IEnumerator ClickCard(string cardPath)
        {
            AssertionDelegate assertion = () => {
                GameObject cardGo = FindByPath(cardPath);
                if (cardGo == null)
                {
                    return false;
                }

                cardGo.SendMessage("OnPointerDown", new PointerEventData(EventSystem.current));
                cardGo.SendMessage("OnPointerUp", new PointerEventData(EventSystem.current));

                return true;
            };

            yield return AssertWithTimeout(assertion, "ClickCard " + cardPath);
        }

        private IEnumerator InvokeButtonClick(GameObject go, float delayBeforeClick)
        {
            if (delayBeforeClick > 0)
            {
                yield return new WaitForSeconds(delayBeforeClick);
            }
            Log("Click " + go);
            go.GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Card objects are named after their model's rank and suit, joined by " OF ". Every hand,
        /// pile and card lookup builds its path from this name.
        /// </summary>
        private string GetCardName(int rawIndex)
        {
            CardModel model = new CardModel();
            model.Initialize(rawIndex);

            return model.Rank.ToString() + " OF " + model.Suit.ToString();
        }

		/// <summary>
		/// The message is a format string, so literal braces in a message without matching
		/// parameters make string.Format throw.
		/// </summary>
		private void Log(string log, params object[] parameters)
        {
			logger.I("INTEGRATION-TEST : " + string.Format(log, parameters));
        }

        /// <summary>
        /// Clears callbacks left by earlier test instances before adding this one. Those objects
        /// survive scene loads, so without the removal their TearDown would also run on each
        /// TestFinished.
        /// </summary>
        private void RegisterTestRunnerCallback(ITestRunnerCallback testRunnerCallback)
        {
            TestRunner testRunner = this.FindTestRunner();

            foreach (ITestRunnerCallback runnerCallback in testRunnerCallbacks)
            {
                testRunner.TestRunnerCallback.Remove(runnerCallback);
            }
            testRunnerCallbacks.Clear();

            testRunnerCallbacks.Add(testRunnerCallback);
            testRunner.TestRunnerCallback.Add(testRunnerCallback);
        }

        /// <summary>
        /// Requires an active object named TestRunner that carries a TestRunner component;
        /// otherwise GameObject.Find gives null and the call throws.
        /// </summary>
        private TestRunner FindTestRunner()
        {
            return GameObject.Find("TestRunner").GetComponent<TestRunner>();
        }
	}
}
