/*
 * Runs a scripted chest tutorial as a state machine driven by nextStage. Each step coroutine sets
 * the next stage value at its start, then animates the mascot sprite, a typed-out tooltip and a
 * pointing hand. Steps advance from the handle press, the next button, chest activation signals,
 * and lobby SceneShown events from the registered scene listener. Highlighted controls are
 * reparented under the overlay so they sit above the dimmed background, and later return to their
 * saved parents. Unloading the lobby resets the stage to 0, and no trigger matches stage 0.
 */
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// ChestPanelView is required because Play fetches it from this object, and the steps call its
    /// OnInfoPressed, Toggle and ShowBackground.
    /// </summary>
    [RequireComponent(typeof(ChestPanelView))]
    public class ChestTutorial : View, SceneListener
    {
        [SerializeField] private GameObject tutorialGo;
        [SerializeField] private RectTransform tutorialRt;
        [SerializeField] private RectTransform samRt;
        [SerializeField] private Image samImage;
        [SerializeField] private RectTransform tooltipRt;
        [SerializeField] private CanvasGroup tooltipCg;
        [SerializeField] private GameObject tutorialHandGo;
        [SerializeField] private RectTransform tutorialHandRt;
        [SerializeField] private RectTransform tutorialOverlayRt;
        [SerializeField] private CanvasGroup tutorialBackgroundCg;
        [SerializeField] private TextMeshProUGUI tutorialText;
        [SerializeField] private RectTransform canvasHandleRt;
        [SerializeField] private CanvasGroup canvasHandleCg;
        [SerializeField] private Sprite samBlink;
        [SerializeField] private Sprite samExcited;
        [SerializeField] private Sprite samNormal;
        [SerializeField] private Sprite samSad;
        [SerializeField] private RectTransform chest1Rt;
        [SerializeField] private RectTransform chest2Rt;
        [SerializeField] private RectTransform chest3Rt;
        [SerializeField] private CanvasGroup chest2Cg;
        [SerializeField] private GameObject nextButton;
        [SerializeField] private TextMeshProUGUI nextButtonText;
        [SerializeField] private RectTransform tutorialHandPosition1;
        [SerializeField] private RectTransform tutorialHandPosition2;
        [SerializeField] private RectTransform tutorialHandPosition3;
        [SerializeField] private RectTransform tutorialHandPosition4;
        /// <summary>
        /// This is the stage the next trigger must match. It is 0 before Play and after the lobby
        /// unloads, and 1 to 10 while the tutorial runs. Each handler accepts only specific values.
        /// </summary>
        private int nextStage = 0;

        private ChestPanelView _panelView;
        /// <summary>
        /// These are the original parents, captured in Play, that objects return to after being
        /// lifted onto the overlay. All three chests go back to chest1's parent, so they must share
        /// one parent.
        /// </summary>
        private Transform handleParent;
        private Transform chestParent;
        [Inject] public ChestActivateSignal ChestActivateSignal { get; set; }
        [Inject] public UserModel UserModel { get; set; }
        [Inject] public LobbyModel LobbyModel { get; set; }

        /// <summary>
        /// Play must run before any step. It captures the parents used later and registers for
        /// chest info, chest and lobby scene events, so SceneShown and SceneUnloading get called.
        /// </summary>
        public void Play()
        {
            handleParent = canvasHandleRt.parent;
            chestParent = chest1Rt.parent;

            this.Register(SceneMeta.Type.CHEST_INFO);
            this.Register(SceneMeta.Type.CHEST);
            this.Register(SceneMeta.Type.LOBBY);

            _panelView = GetComponent<ChestPanelView>();
            Timing.RunCoroutine(StartTutorial());
        }

        /// <summary>
        /// Accepted only at stage 1, once Step1 has made the handle interactable. It opens the
        /// chest info and moves to stage 2, so Step2 starts on the next lobby-type SceneShown.
        /// </summary>
        public void HandlePressed()
        {
            if (nextStage != 1 || _panelView == null) return;
            _panelView.OnInfoPressed();
            nextStage = 2;
        }

        /// <summary>
        /// Stage 1 is set before the half-second delay. The background then fades in and blocks
        /// raycasts, so touches behind the tutorial are caught.
        /// </summary>
        IEnumerator<float> StartTutorial()
        {
            nextStage = 1;
            yield return Timing.WaitForSeconds(.5f);
            tutorialGo.SetActive(true);
            tutorialBackgroundCg.DOFade(1f, .25f);
            tutorialBackgroundCg.interactable = true;
            tutorialBackgroundCg.blocksRaycasts = true;
            Timing.RunCoroutine(TutorialStep1());
        }

        IEnumerator<float> TutorialStep1()
        {
            // The handle stays non-interactable until the text finishes typing, which keeps
            // HandlePressed from firing early.
            canvasHandleCg.interactable = false;
            canvasHandleRt.SetParent(tutorialOverlayRt);
            tutorialRt.SetParent(tutorialOverlayRt);
            // Making the hand the last sibling draws it above the handle and panel just moved into
            // the overlay.
            tutorialHandRt.SetSiblingIndex(tutorialOverlayRt.childCount - 1);
            tutorialHandRt.transform.position = tutorialHandPosition1.position;
            nextButtonText.text = "NEXT";
            nextButton.SetActive(false);
            // The mascot and tooltip start at zero scale so the OutBack tweens pop them in.
            samRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            tutorialHandGo.SetActive(false);
            samImage.sprite = samBlink;
            samRt.DOScale(GinRummyConstants.VECTOR_ONE, .2f).SetEase(Ease.OutBack);
            yield return Timing.WaitForSeconds(.1f);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            tutorialText.text = "ISN'T TIME FOR A LITTLE MORE FUN?\nTAP HERE & UNLOCK THE MOST AMAZING FEATURE IN THE GAME!";
            // This is the typing effect: visible characters tween from 0 to the text length over 2
            // seconds. The 2-second wait that follows lets the typing finish before the hand
            // appears.
            tutorialText.maxVisibleCharacters = 0;
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            yield return Timing.WaitForSeconds(2f);
            tutorialHandGo.SetActive(true);
            canvasHandleCg.interactable = true;
        }

        IEnumerator<float> TutorialStep2()
        {
            // Setting the next stage before the first wait means a repeated trigger for the
            // current stage no longer matches while this step is still animating.
            nextStage = 3;
            canvasHandleRt.SetParent(handleParent);
            _panelView.Toggle();
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            tutorialHandGo.SetActive(false);
            samImage.sprite = samExcited;
            // The mascot and tooltip are repositioned and resized for this step's text.
            samRt.anchoredPosition = new Vector3(950, 55, 0);
            tooltipRt.sizeDelta = new Vector2(400, 150);
            yield return Timing.WaitForSeconds(.32f);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            tutorialText.text = "COOL!\nLET'S <color=#BD1A1AFF>OPEN</color> YOUR FIRST FREE SAFE";
            tutorialText.maxVisibleCharacters = 0;
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            yield return Timing.WaitForSeconds(2f);
            // The first chest is lifted onto the overlay only after the text has typed out, and
            // the hand is placed over it and drawn last.
            chest1Rt.SetParent(tutorialOverlayRt);
            tutorialHandRt.transform.position = tutorialHandPosition2.position;
            tutorialHandRt.SetSiblingIndex(tutorialOverlayRt.childCount - 1);
            tutorialHandGo.SetActive(true);
        }

        IEnumerator<float> TutorialStep3()
        {
            // Entered on a lobby SceneShown at stage 3. This step waits for the next button
            // instead of a scene or signal, so Step4 starts from OnNextButtonPressed.
            nextStage = 4;
            chest1Rt.SetParent(chestParent);
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            tutorialHandGo.SetActive(false);
            samImage.sprite = samNormal;
            tutorialHandRt.transform.position = chest2Rt.position;
            tooltipRt.sizeDelta = new Vector2(500, 250);
            samRt.anchoredPosition = new Vector3(1050, -50, 0);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            tutorialText.text = "YESSSS, HERE WE ARE!\nWE CAN GET FREE BOUNTY EVERY 4 HOURS, SO DON'T FORGET TO COME BACK AFTER 4 HOURS!";
            tutorialText.maxVisibleCharacters = 0;
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            yield return Timing.WaitForSeconds(2f);
            nextButton.SetActive(true);
        }

        IEnumerator<float> TutorialStep4()
        {
            nextStage = 5;
            nextButton.SetActive(false);
            samImage.sprite = samBlink;
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            tutorialText.text = "YOU THINK THIS IS AWESOME?\nBELIEVE ME IT PALES IN COMPARISON TO WINNING STREAK BONUS' SAFE.\nLET'S <color=#BD1A1AFF>START</color> SILVER SAFE.";
            tutorialText.maxVisibleCharacters = 0;
            // After a quarter-second pause, the typing and the tooltip pop start together.
            yield return Timing.WaitForSeconds(.25f);
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            yield return Timing.WaitForSeconds(2f);
            chest2Rt.SetParent(tutorialOverlayRt);
            tutorialHandRt.transform.position = tutorialHandPosition3.position;
            tutorialHandRt.SetSiblingIndex(tutorialOverlayRt.childCount - 1);
            tutorialHandGo.SetActive(true);
            // AddOnce drops the listener after its first dispatch. Only the first chest activation
            // after this point is checked, and it advances the tutorial only at stage 5.
            ChestActivateSignal.AddOnce(OnSilverChestActivated);
        }

        IEnumerator<float> TutorialStep5()
        {
            nextStage = 6;
            tutorialHandGo.SetActive(false);
            // The silver chest stops responding while the gem explanation plays; Step6 makes it
            // interactable again.
            chest2Cg.interactable = false;
            samImage.sprite = samSad;
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            tutorialText.text = "ARRRGGGHHH, I KNEW IT!\nOF COURSE, IT TAKES TIME TO GET BIG WINS...HOWEVER THERE IS A SHORTCUT.\nYOU CAN USE GEMS INSTEAD OF WAITING...";
            tutorialText.maxVisibleCharacters = 0;
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            yield return Timing.WaitForSeconds(2f);
            nextButton.SetActive(true);
        }

        IEnumerator<float> TutorialStep6()
        {
            nextStage = 7;
            nextButton.SetActive(false);
            samImage.sprite = samBlink;
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            tutorialText.text = "SURPRISE! YOU DON'T NEED TO WAIT TO <color=#BD1A1AFF>OPEN</color> OR USE YOUR GEMS THIS TIME.\n<color=#BD1A1AFF>OPEN</color> FOR FREE NOW, AND PUT IT ON MY BILL!";
            tutorialText.maxVisibleCharacters = 0;
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            yield return Timing.WaitForSeconds(2f);
            // The chest is re-enabled after the text finishes, with the hand back over it. Step7
            // then waits for a lobby SceneShown at stage 7.
            chest2Cg.interactable = true;
            tutorialHandRt.transform.position = tutorialHandPosition3.position;
            tutorialHandRt.SetSiblingIndex(tutorialOverlayRt.childCount - 1);
            tutorialHandGo.SetActive(true);
        }

        IEnumerator<float> TutorialStep7()
        {
            nextStage = 8;
            tutorialHandGo.SetActive(false);
            // The silver chest returns to the shared parent, and after the text the third chest
            // takes its place on the overlay.
            chest2Rt.SetParent(chestParent);
            nextButton.SetActive(false);
            samImage.sprite = samExcited;
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            tutorialText.text = "LOVELY, ISN'T IT?\nI CAN'T IMAGINE WHAT KIND OF BOUNTIES MAY BE IN STORE FOR US!\nTHE SUSPENSION IS KILLING ME, LET'S <color=#BD1A1AFF>START</color> NOW!";
            tutorialText.maxVisibleCharacters = 0;
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            yield return Timing.WaitForSeconds(2f);
            chest3Rt.SetParent(tutorialOverlayRt);
            tutorialHandRt.transform.position = tutorialHandPosition4.position;
            tutorialHandRt.SetSiblingIndex(tutorialOverlayRt.childCount - 1);
            tutorialHandGo.SetActive(true);
            // This uses the same one-shot listener pattern as the silver chest, accepted only at
            // stage 8.
            ChestActivateSignal.AddOnce(OnGoldenChestActivated);
        }

        IEnumerator<float> TutorialStep8()
        {
            // From stage 9, either the next button or a lobby SceneShown starts Step9.
            nextStage = 9;
            chest3Rt.SetParent(chestParent);
            tutorialHandGo.SetActive(false);
            samImage.sprite = samNormal;
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            tutorialText.text = "WHY WAIT?\nIF I WERE YOU, I'D USE GEMS TO <color=#BD1A1AFF>OPEN</color> THE SAFE... BUT YOUR GEMS, YOUR DECISION!";
            tutorialText.maxVisibleCharacters = 0;
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            yield return Timing.WaitForSeconds(2f);
            nextButton.SetActive(true);
        }

        IEnumerator<float> TutorialStep9()
        {
            nextStage = 10;
            nextButton.SetActive(false);
            samImage.sprite = samBlink;
            tooltipRt.localScale = GinRummyConstants.VECTOR_ZERO;
            tooltipCg.alpha = 0;
            // Without a user, the greeting ends with a fixed phrase instead of the first name.
            var playerName = UserModel.user == null ? "AND ENJOY!" : UserModel.user.GetFirstName();
            tutorialText.text = $"DON'T FORGET, YOU CAN WIN SAFES WITH EACH WINNING STREAK BONUS!\nHIGHER BETS & HIGHER STREAKS MEAN MORE VALUABLE SAFES.\nGOOD LUCK, {playerName}!";
            tutorialText.maxVisibleCharacters = 0;
            tutorialText.DOMaxVisibleCharacters(tutorialText.text.Length, 2f).SetEase(Ease.Linear);
            tooltipRt.DOScale(new Vector3(1, 1, 1), .2f).SetEase(Ease.OutBack);
            tooltipCg.DOFade(1, .1f);
            yield return Timing.WaitForSeconds(2f);
            // The label changes because the next press, at stage 10, runs Step10 and ends the
            // tutorial.
            nextButtonText.text = "FINISH";
            nextButton.SetActive(true);
        }

        IEnumerator<float> TutorialStep10()
        {
            // Clearing the flag and letting raycasts through the background again ends the
            // tutorial. tutorialGo hides at once while the background fades over 0.25 seconds.
            LobbyModel.IsChestTutorialActive = false;
            tutorialGo.SetActive(false);
            tutorialBackgroundCg.DOFade(0, .25f);
            tutorialBackgroundCg.interactable = false;
            tutorialBackgroundCg.blocksRaycasts = false;
            _panelView.ShowBackground();
            yield break;
        }

        /// <summary>
        /// Activations outside stage 5 are ignored, including one arriving after the lobby-unload
        /// reset.
        /// </summary>
        void OnSilverChestActivated(ChestActivateResponse res)
        {
            if (nextStage != 5) return;
            Timing.RunCoroutine(TutorialStep5());
        }

        void OnGoldenChestActivated(ChestActivateResponse res)
        {
            if (nextStage != 8) return;
            Timing.RunCoroutine(TutorialStep8());
        }

        /// <summary>
        /// Only stages 4, 6, 9 and 10 wait on the next button; at any other stage a press does
        /// nothing.
        /// </summary>
        public void OnNextButtonPressed()
        {
            if (nextStage == 4) Timing.RunCoroutine(TutorialStep4());
            else if (nextStage == 6) Timing.RunCoroutine(TutorialStep6());
            else if (nextStage == 9) Timing.RunCoroutine(TutorialStep9());
            else if (nextStage == 10) Timing.RunCoroutine(TutorialStep10());
        }

        /// <summary>
        /// Left empty; only SceneShown and SceneUnloading react to scene changes.
        /// </summary>
        public void SceneLoading(SceneMeta.Type type)
        {

        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {

        }

        /// <summary>
        /// Lobby-type scenes resume the stages that wait for a return to the lobby: 2, 3, 7 and 9.
        /// </summary>
        public void SceneShown(SceneMeta.Type type)
        {
            if ((type).IsLobby())
            {
                if (nextStage == 2) Timing.RunCoroutine(TutorialStep2());
                else if (nextStage == 3) Timing.RunCoroutine(TutorialStep3());
                else if (nextStage == 7) Timing.RunCoroutine(TutorialStep7());
                else if (nextStage == 9) Timing.RunCoroutine(TutorialStep9());
            }
        }

        /// <summary>
        /// Leaving the lobby abandons the tutorial. Stage 0 matches no trigger, so later scene
        /// events, presses or activations do nothing until Play runs again.
        /// </summary>
        public void SceneUnloading(SceneMeta.Type type)
        {
            if ((type).IsLobby())
            {
                nextStage = 0;
                LobbyModel.IsChestTutorialActive = false;
            }
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {

        }
    }
}
