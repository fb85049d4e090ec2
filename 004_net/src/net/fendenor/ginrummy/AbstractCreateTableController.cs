/*
 * Runs a table-creation panel: a bet entry kept within a min–max range and checked against the
 * user's chips, a points slider that snaps to three stops, and a finish-type label. A nested
 * card-flip animation opens and closes the panel. minBet and maxBet are never assigned here, so a
 * subclass must set them before InitializeUIFields runs, because the starting bet and the range
 * title come from them. Input-field callbacks parse the text, clamp it if asked, and reword the
 * create button. CardTurnAnimation.Initialize must run before any flip or Reset, because those use
 * the runner, faces and overlay image it stores.
 */
using System;
using System.Collections;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.test;
using net.fendenor.ginrummy.util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace net.fendenor.ginrummy
{
    public abstract class AbstractCreateTableController : strange.extensions.mediation.impl.View
    {
        [SerializeField] protected InputField betInputField;
        [SerializeField] protected TextMeshProUGUI betAmountText;
        [SerializeField] protected TextMeshProUGUI betRangeTitle;
        [SerializeField] protected TextMeshProUGUI createTableButtonText;
        [SerializeField] protected Slider gameTypeSlider;
        [SerializeField] protected TextMeshProUGUI gameTypeHandleLabel;
        [SerializeField] protected Slider finishTypeSlider;
        [SerializeField] protected TextMeshProUGUI finishTypeHandleLabel;
        [SerializeField] protected TextMeshProUGUI roomNameText;
        [SerializeField] protected ButtonExtension cancelButton;
        [SerializeField] protected ButtonExtension createButton;

        /// <summary>
        /// Inclusive bet bounds used for the initial bet, the range title and the end-of-edit
        /// clamp.
        /// </summary>
        protected long minBet;
        protected long maxBet;

        [SerializeField] protected CardTurnAnimation createTableAnimation;
        
        /// <summary>
        /// Indexed by the snapped game-type slider position: 0 shows 10 points, 1 shows 50 and 2
        /// shows 100.
        /// </summary>
        protected readonly int[] pointsArray = {10, 50, 100};
        protected readonly int[] gameTypeArray = {2, 1, 0};
        protected readonly Color grayColor = new Color(0.45f, 0.44f, 0.44f);
        protected readonly Color redColor = new Color(1f, 0.19f, 0.17f);
        protected readonly string[] typesArray = {"KNOCK\n& GIN", "STRAIGHT\nGIN"};

        protected const float SCALE_DURATION = 0.3f;
        
        protected const string NOT_ENOUGH_COINS_TEXT = "NOT ENOUGH\nCOINS";
        protected const string CREATE_TEXT = "CREATE";
        protected const string ADD_COINS_TEXT = "ADD COINS";
        /// <summary>
        /// TextMeshPro rich text: the point value drawn large above a smaller "POINTS" caption.
        /// </summary>
        protected const string SLIDER_HANDLE_TEMPLATE = "<size=70>{0}</size>\n<size=30>POINTS</size>";
        protected const string BET_RANGE_TEMPLATE = "Bet Range: {0} - {1}";

        [Inject]
        public IPeakLogger logger { get; set; }
        [Inject]
        public INotificationManager notificationManager { get; set; }
        [Inject]
        public IAudioManager audioManager { get; set; }
        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }
        [Inject]
        public UserModel userModel { get; set; }
        [Inject]
        public LobbyModel lobbyModel { get; set; }
        
        

        /// <summary>
        /// Snaps the released slider to the nearest whole stop, for example 0.7 becomes 1 and 1.5
        /// becomes 2. Any value of 1.5 or more, or a negative value, falls to stop 2.
        /// </summary>
        public void OnGameTypePointerUp()
        {
            float val = gameTypeSlider.value;
            if (val >= 0f && val < 0.5f)
            {
                UpdateGameTypeSliderAndLabel(0);
            }
            else if (val >= 0.5f && val < 1.5f)
            {
                UpdateGameTypeSliderAndLabel(1);
            }
            else
            {
                UpdateGameTypeSliderAndLabel(2);
            }
        }
       
        public void OnBetInputFieldEndEdit(string betString)
        {
            // clamps the bet value to min and max bet value
            UpdateBetInputField(betString, true);
        }

        /// <summary>
        /// Does not clamp on each keystroke, so a partly typed number below minBet is not
        /// overwritten while the user is still typing.
        /// </summary>
        public void OnBetInputFieldValueChange(string betString)
        {
            UpdateBetInputField(betString, false);
        }

        /// <summary>
        /// On a failed parse nothing in the UI changes; TryParsingBet has already shown the error
        /// notification.
        /// </summary>
        private void UpdateBetInputField(string betString, bool shouldClamp)
        {
            if (TryParsingBet(betString, out long bet))
            {
                if (shouldClamp)
                {
                    // For example, with a range of 100–1000, a typed 5000 becomes 1000 and a typed
                    // 20 becomes 100.
                    bet = (long) Mathf.Clamp(bet, minBet, maxBet);
                }

                // An empty field parses as 0, so clearing the field writes "0" back into it.
                betInputField.text = bet.ToString();
                betAmountText.text = TextUtil.GetFormattedChipString(bet);
                // Only the button label reacts to a bet above the user's chips; the bet itself is
                // kept as typed.
                if (userModel.user.chips < bet)
                {
                    UpdateCreateButtonText(ADD_COINS_TEXT);
                }
                else
                {
                    UpdateCreateButtonText(CREATE_TEXT);
                }
            }
        }

        /// <summary>
        /// Resets every control to its opening state and plays the open sound; minBet and maxBet
        /// must already hold the table's range.
        /// </summary>
        protected virtual void InitializeUIFields()
        {
            long userChips = userModel.user.chips;
            long betValue = CalculateInitialBet(userChips, minBet, maxBet);
            // CalculateInitialBet returns more than the user's chips only when the chips are below
            // minBet. In that case the entry is locked and the button offers to add coins.
            if (betValue > userChips)
            {
                // If User does not have enough Chips
                // Show NOT ENOUGH COINS not Bet Amount
                betInputField.interactable = false;
                betInputField.text = string.Empty;
                betAmountText.text = NOT_ENOUGH_COINS_TEXT;
                betAmountText.fontSize = 24f;
                betAmountText.color = redColor;
                UpdateCreateButtonText(ADD_COINS_TEXT);
            }
            else
            {
                // User has enough Chips
                // Show Bet Amount
                betInputField.interactable = true;
                betInputField.text = betValue.ToString();
                betAmountText.text = TextUtil.GetFormattedChipString(betValue);
                betAmountText.fontSize = 34f;
                betAmountText.color = grayColor;
                UpdateCreateButtonText(CREATE_TEXT);
            }

            
            // Shows the range the end-of-edit clamp enforces, formatted the same way as the bet
            // amount.
            betRangeTitle.text = string.Format(BET_RANGE_TEMPLATE, 
                TextUtil.GetFormattedChipString(minBet), 
                TextUtil.GetFormattedChipString(maxBet));
            // Both sliders start at stop 0, matching typesArray[0] and pointsArray[0] in their
            // labels.
            finishTypeSlider.value = 0;
            finishTypeHandleLabel.text = typesArray[0];
            gameTypeSlider.value = 0;
            gameTypeHandleLabel.text = String.Format(SLIDER_HANDLE_TEMPLATE, pointsArray[0]);
            audioManager.PlaySfx("Create Table Open");
        }

        /// <summary>
        /// Expects 0, 1 or 2, because the slider value is used as an index into pointsArray.
        /// </summary>
        protected void UpdateGameTypeSliderAndLabel(int value)
        {
            gameTypeSlider.value = value;
            gameTypeHandleLabel.text = String.Format(SLIDER_HANDLE_TEMPLATE, pointsArray[(int)gameTypeSlider.value]);
            audioManager.PlaySfx("Create Table Buttons");
        }

        protected void UpdateCreateButtonText(string text)
        {
            // The label is assigned only when the text differs, so repeated keystrokes that keep
            // the same state leave it untouched.
            if (createTableButtonText.text.Equals(text))
            {
                return;
            }
            createTableButtonText.text = text;
        }

        /// <summary>
        /// An empty or null string counts as a successful parse with a bet of 0. Only text that
        /// Int64.TryParse rejects, such as letters or a value beyond the long range, fails.
        /// </summary>
        protected bool TryParsingBet(string betString, out long bet)
        {
            if (string.IsNullOrEmpty(betString))
            {
                bet = 0;
                return true;
            }

            if (Int64.TryParse(betString, out bet))
            {
                return true;
            }

            // A failed parse logs the raw text and shows the invalid-bet notification before
            // returning false, so callers only need to skip their update.
            logger.D("CreateTableController | Invalid Bet Amount :" + betString);
            notificationManager.ShowNotification("Please enter a valid bet amount.", Notification.defaultTimeout,
                Notification.NotificationId.InvalidBetInput);
            return false;
        }

        /// <summary>
        /// Suggests a tenth of the user's chips, held within the bet range.
        /// </summary>
        public long CalculateInitialBet(long userChips, long minBet, long maxBet)
        {
            // At or below minBet the minimum is returned even when it exceeds the chips;
            // InitializeUIFields relies on this to detect "not enough coins".
            if (userChips <= minBet)
            {
                return minBet;
            }

            // Example: with a range of 100–1000, 5000 chips suggest 500, which is returned as is;
            // 50000 chips suggest 5000, so 1000 is returned; 500 chips suggest 50, so 100 is
            // returned.
            long suggestedBet = userChips / 10;
            if (suggestedBet >= minBet && suggestedBet <= maxBet)
            {
                return suggestedBet;
            }

            if (suggestedBet >= maxBet)
            {
                return maxBet;
            }

            return Math.Max(minBet, suggestedBet);
        }

        /// <summary>
        /// A serializable struct, so it is configured inline in the inspector. Lambdas inside its
        /// methods work on a copy of the struct rather than on the stored field.
        /// </summary>
        [Serializable]
        public struct CardTurnAnimation
        {
            [Serializable]
            private struct Face
            {
                [SerializeField] public AnimationCurve yRotation;
                [SerializeField] public AnimationCurve scale;
                [SerializeField] public float duration;
                /// <summary>
                /// Not serialized; it is filled in by Initialize at run time.
                /// </summary>
                [NonSerialized] public GameObject gameObject;
            }

            [SerializeField] private bool cameraTranslationEnabled;
            [SerializeField] private Face front;
            [SerializeField] private Face back;
            [SerializeField] private GameObject transparentBackground;
            [SerializeField] private AnimationCurve easeAtStart;
            [SerializeField] private AnimationCurve easeAtEnd;
            /// <summary>
            /// disableList objects are deactivated during a flip, while hideList groups only lose
            /// opacity and interactivity.
            /// </summary>
            [SerializeField] private GameObject[] disableList;
            [SerializeField] private CanvasGroup[] hideList;

            /// <summary>
            /// Set by Initialize and used to drive every coroutine chain.
            /// </summary>
            private ICoroutineRunner runner;

            private Action turnBackCallback;
            private Action turnFrontCallback;

            private Image transparentBackgroundImage;

            private SceneMeta lobbyMeta;
            private SceneMeta privateMeta;
            
            /// <summary>
            /// Stores the faces and callbacks and reads the scene camera targets for the
            /// private-game and lobby views. It leaves the overlay active but fully transparent and
            /// not catching clicks.
            /// </summary>
            public void Initialize(ICoroutineRunner runner, GameObject frontObject, GameObject backObject,
                Action turnBackCallback = null, Action turnFrontCallback = null)
            {
                this.runner = runner;
                front.gameObject = frontObject;
                back.gameObject = backObject;
                this.turnBackCallback = turnBackCallback;
                this.turnFrontCallback = turnFrontCallback;
                privateMeta = GinCamera.GetSceneMeta(SceneMeta.Type.PRIVATE_GAME);
                lobbyMeta = GinCamera.GetSceneMeta(SceneMeta.Type.LOBBY);
                
                transparentBackground.SetActive(true);
                transparentBackgroundImage = transparentBackground.GetComponent<Image>();
                transparentBackgroundImage.color = new Color(0f, 0f, 0f, 0f);
                transparentBackgroundImage.raycastTarget = false;
            }

            /// <summary>
            /// Hides the panel's other UI during a flip; ShowObjects undoes each step exactly.
            /// </summary>
            private void HideObjects()
            {
                foreach (CanvasGroup visual in hideList)
                {
                    visual.alpha = 0f;
                    visual.interactable = false;
                }

                foreach (GameObject obj in disableList)
                {
                    obj.SetActive(false);
                }
            }

            private void ShowObjects()
            {
                foreach (CanvasGroup visual in hideList)
                {
                    visual.alpha = 1f;
                    visual.interactable = true;
                }

                foreach (GameObject obj in disableList)
                {
                    obj.SetActive(true);
                }
            }
            
            /// <summary>
            /// Hides the surrounding UI, then plays the front face's curves forward. Next it swaps
            /// to the back face and plays the back curves forward, calling turnBackCallback at the
            /// end.
            /// </summary>
            public void TurnCardBack(bool isPrivate)
            {
                // C# does not let lambdas in a struct's instance methods capture this, so the
                // lambdas use this copy. Its GameObject fields still refer to the same objects as
                // the original.
                CardTurnAnimation instance = this;
                HideObjects();
                PeakCoroutine frontCoroutine = new PeakCoroutine(
                    t =>
                    {
                        float scale = instance.front.scale.Evaluate(t);
                        instance.front.gameObject.transform.localEulerAngles = new Vector3(0, instance.front.yRotation.Evaluate(t), 0f);
                        instance.front.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                    });

                PeakCoroutine backCoroutine = new PeakCoroutine(
                    t =>
                    {
                        float scale = instance.back.scale.Evaluate(t);
                        instance.back.gameObject.transform.localEulerAngles = new Vector3(0, instance.back.yRotation.Evaluate(t), 0f);
                        instance.back.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                    });

                front.gameObject.SetActive(true);
                // With raycastTarget on, the overlay image catches clicks while it fades in to
                // half opacity, so nothing behind the card can be pressed.
                transparentBackgroundImage.raycastTarget = true;
                transparentBackgroundImage.DOFade(0.5f, front.duration);

                CoroutineChain chain = CoroutineChain.StartChain(runner)
                    .Parallel(ViewUtil.BaseCoroutine(frontCoroutine, front.duration, easeAtStart));

                // The camera moves to the private-game view only for a private table; otherwise it
                // stays where it is.
                if (isPrivate)
                {
                    chain.Parallel(CameraTranslationCoroutine(privateMeta));
                }
                
                // The wait uses back.duration, not front.duration, before the faces swap. The back
                // face is switched on only after the front is switched off.
                chain.Delay(back.duration - 0.1f)
                    .Add(() => instance.front.gameObject.SetActive(false))
                    .Add(() => instance.back.gameObject.SetActive(true))
                    .Parallel(ViewUtil.BaseCoroutine(backCoroutine, back.duration, easeAtEnd))
                    .onFinish += turnBackCallback;
                
                chain.Start();
            }

            /// <summary>
            /// Mirrors TurnCardBack: it shows the UI again and plays the back face, then the front
            /// face, with each curve reversed.
            /// </summary>
            public void TurnCardFront()
            {
                CardTurnAnimation instance = this;
                ShowObjects();
                PeakCoroutine frontCoroutine = new PeakCoroutine(
                    t =>
                    {
                        // Reversing t runs the curves from 1 to 0, so the face returns along the
                        // same path it took during TurnCardBack.
                        t = 1 - t;
                        float scale = instance.front.scale.Evaluate(t);
                        instance.front.gameObject.transform.localEulerAngles = new Vector3(0, instance.front.yRotation.Evaluate(t), 0f);
                        instance.front.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                    });

                PeakCoroutine backCoroutine = new PeakCoroutine(
                    t =>
                    {
                        t = 1 - t;
                        float scale = instance.back.scale.Evaluate(t);
                        instance.back.gameObject.transform.localEulerAngles = new Vector3(0, instance.back.yRotation.Evaluate(t), 0f);
                        instance.back.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                    });

                back.gameObject.SetActive(true);
                transparentBackgroundImage.DOFade(0f, back.duration);
                // Clicks pass through the overlay as soon as it starts fading out, not after the
                // fade ends.
                transparentBackgroundImage.raycastTarget = false;

                CoroutineChain chain = CoroutineChain.StartChain(runner)
                    .Parallel(ViewUtil.BaseCoroutine(backCoroutine, back.duration, easeAtStart))
                    .Parallel(CameraTranslationCoroutine(lobbyMeta))
                    .Delay(back.duration - 0.1f)
                    .Add(() => instance.back.gameObject.SetActive(false))
                    .Add(() => instance.front.gameObject.SetActive(true))
                    .Parallel(ViewUtil.BaseCoroutine(frontCoroutine, front.duration, easeAtEnd));
                chain.onFinish += turnFrontCallback;
                
                chain.Start();
            }

            /// <summary>
            /// Starts tweens only for the camera targets that SceneMeta sets, then waits the full
            /// duration. This makes the chain step last as long as the tweens.
            /// </summary>
            private IEnumerator CameraTranslationCoroutine(SceneMeta sceneMeta)
            {
                Camera camera = GinCamera.MainCamera;
                Transform cameraTransform = camera.transform;
                if (sceneMeta.position != null)
                {
                    cameraTransform.DOMove(sceneMeta.position.Value, sceneMeta.duration);
                }

                if (sceneMeta.rotation != null)
                {
                    cameraTransform.DORotate(sceneMeta.rotation.Value, sceneMeta.duration);
                }

                if (sceneMeta.fov != null)
                {
                    camera.DOFieldOfView(sceneMeta.fov.Value, sceneMeta.duration);
                }

                yield return new WaitForSeconds(sceneMeta.duration);
            }
            
            /// <summary>
            /// Puts both faces back at their curve start values (front visible, back hidden),
            /// clears the overlay and shows the hidden UI, without animating.
            /// </summary>
            public void Reset()
            {
                front.gameObject.SetActive(true);
                float frontscale = front.scale.Evaluate(0);
                front.gameObject.transform.localEulerAngles = new Vector3(0, front.yRotation.Evaluate(0), 0f);
                front.gameObject.transform.localScale = new Vector3(frontscale, frontscale, frontscale);
                
                back.gameObject.SetActive(false);
                float backscale = back.scale.Evaluate(0);
                back.gameObject.transform.localEulerAngles = new Vector3(0, back.yRotation.Evaluate(0), 0f);
                back.gameObject.transform.localScale = new Vector3(backscale, backscale, backscale);
                
                transparentBackgroundImage.color = new Color(0f, 0f, 0f, 0f);
                transparentBackgroundImage.raycastTarget = false;
                
                ShowObjects();
            }
        }
    }
}
