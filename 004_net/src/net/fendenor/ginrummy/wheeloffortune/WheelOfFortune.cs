/*
 * Drives the lucky-spin wheel screen. On Start it reads the stored quest-event response from the
 * game model and fills the wheel rewards and quest lists from it, or from an embedded JSON
 * response when that response is unsuccessful. It then starts the countdown and a delayed open
 * animation. A spin runs as a chain of callbacks: the rotation component calls SpinStarted, which
 * dispatches the spin request and arms a 5-second timeout; the spin-response handler picks the
 * landing segments and schedules lights and sparks; SpinFinished and the reward, collect and win
 * callbacks follow, ending with a return to the lobby. The flags openAnimationCompleted,
 * playNowPressed and earnedFreeSpin, along with spinResponse, carry state between these callbacks.
 */
using net.fendenor.ginrummy.util;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using net.fendenor.ginrummy.director;
using net.fendenor.gaminglib.util;
using Wellezo.GinRummyPlus.Analytics;
using net.fendenor.gaminglib.audio;
using net.fendenor.ginrummy.signals;

namespace net.fendenor.ginrummy.wheeloffortune
{
    [RequireComponent(typeof(WheelOfFortuneQuests))]
    [RequireComponent(typeof(WheelOfFortuneRewards))]
    [RequireComponent(typeof(WheelOfFortuneRotation))]
    [RequireComponent(typeof(WheelOfFortuneRewardBoxAnimation))]
    [RequireComponent(typeof(WheelOfFortuneLights))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(CanvasGroup))]
    public class WheelOfFortune : View, IBackButtonHandler
    {

        /// <summary>
        /// Animator trigger names; each must match a trigger parameter in the Animator controller
        /// on this object.
        /// </summary>
        private const string openTrigger = "Open";
        private const string spinTrigger = "Spin";
        private const string endSpinTrigger = "EndSpin";
        private const string collectTrigger = "Collect";

        /// <summary>
        /// PlayerPrefs key that marks the rules panel as seen; until it exists, opening shows the
        /// rules instead of the open animation.
        /// </summary>
        public const string wheelOfFortuneInfoKey = "WheelOfFortuneInfoKey";

        /// <summary>
        /// JSON in the shape of a QuestEventResponse, parsed in Start only when the stored response
        /// is not successful, so the wheel and quests still have values to show.
        /// </summary>
        private const string fakeResponseString = "{\"command\":3001,\"command_name\":\"SERVER_GET_QUESTS\",\"error_code\":0,\"WOFEvent\":{\"quests\":[{\"isCompleted\":false,\"id\":4349,\"questOrder\":1,\"missionId\":101,\"value\":0,\"valueToReach\":3,\"missionData\":null,\"bonusType\":\"CHIP\",\"missionText\":\"Go Gin 3 Times\",\"rivals\":[]},{\"isCompleted\":false,\"id\":4350,\"questOrder\":2,\"missionId\":203,\"value\":0,\"valueToReach\":10,\"missionData\":\"{\\\"roomId\\\":4}\",\"bonusType\":\"CHIP\",\"missionText\":\"Play 10 Games in Stars Room aganist a non friend rival\",\"rivals\":[]},{\"isCompleted\":false,\"id\":4351,\"questOrder\":3,\"missionId\":301,\"value\":0,\"valueToReach\":48000,\"missionData\":null,\"bonusType\":\"CHIP\",\"missionText\":\"Win a total bet of 10,000\",\"rivals\":[]},{\"isCompleted\":false,\"id\":4352,\"questOrder\":4,\"missionId\":402,\"value\":0,\"valueToReach\":1,\"missionData\":null,\"bonusType\":\"BOOSTER\",\"missionText\":\"Knock or Gin without taking any cards from face-up deck\",\"rivals\":[]},{\"isCompleted\":false,\"id\":4353,\"questOrder\":5,\"missionId\":502,\"value\":0,\"valueToReach\":1,\"missionData\":null,\"bonusType\":\"BOOSTER\",\"missionText\":\"Level Up\",\"rivals\":[]},{\"isCompleted\":false,\"id\":4354,\"questOrder\":6,\"missionId\":605,\"value\":0,\"valueToReach\":19000,\"missionData\":null,\"bonusType\":\"BOOSTER\",\"missionText\":\"Hit at least 5,000 coins Jackpot\",\"rivals\":[]}],\"remainingTime\":48765,\"isCompleted\":false,\"spinnerValues\":[50000000,3000,25000000,2000,500000,150000,1500,15000,7500,5000000,10000000,5000],\"boosterValues\":[\"X10\",\"X3\",\"FS\",\"X4\",\"XP\",\"X5\",\"PT\",\"X2\"],\"isSpinMade\":false}}";

        [SerializeField] private TextMeshProUGUI durationText;
        [SerializeField] private TextMeshProUGUI infoText;
        [SerializeField] private GameObject durationHeader;
        [SerializeField] private GameObject levelLimit;
        [SerializeField] private GameObject infoPanel;
        [SerializeField] private GameObject countdownPanel;
        [SerializeField] private GameObject leaveButton;
        [SerializeField] private GameObject infoButton;
        [SerializeField] private GameObject playNowButton;
        [SerializeField] private GameObject collectButton;
        [SerializeField] private GameObject leftWingTitle;
        [SerializeField] private GameObject rightWingTitle;
        [SerializeField] private GameObject leftGlow;
        [SerializeField] private GameObject rightGlow;
        [SerializeField] private WheelOfFortuneNotificationView notificationView;
        [SerializeField] private WheelOfFortuneWin winView;

        [Inject] public GameModel gameModel { get; set; }
        [Inject] public net.fendenor.ginrummy.signals.QuestEventRequestSignal questEventRequestSignal { get; set; }
        [Inject] public net.fendenor.ginrummy.signals.QuestEventSpinRequestSignal questEventSpinRequestSignal { get; set; }
        [Inject] public net.fendenor.ginrummy.signals.QuestEventSpinSignal questEventSpinSignal { get; set; }
        [Inject] public IPopupManager popupManager { get; set; }
        [Inject] public UserModel userModel { get; set; }
        [Inject] public IAudioManager audioManager { get; set; }
        [Inject] public net.fendenor.ginrummy.signals.WheelOfFortuneGiftSignal wheelOfFortuneGiftSignal { get; set; }
        [Inject] public net.fendenor.ginrummy.signals.PlayNowRequestSignal playNowRequestSignal { get; set; }
        [Inject] public net.fendenor.ginrummy.signals.JoinTableSignal joinTableSignal { get; set; }
        [Inject] public QuestEventAnalytics questEventAnalytics { get; set; }
        [Inject] public FeaturesAnalytics featuresAnalytics { get; set; }

        /// <summary>
        /// Computed in Start as the receive time plus the remaining seconds; DurationCountdown
        /// reads it.
        /// </summary>
        private DateTime expirationDate;
        /// <summary>
        /// Set when a successful spin response arrives; SpinFinished, EndSpinAnimationFinished,
        /// CollectButtonPressed and RewardPresentAnimationFinished all read it, so they must run
        /// only after a response.
        /// </summary>
        private QuestEventSpinResponse spinResponse;
        /// <summary>
        /// Holds the running timeout so that the spin response can stop it.
        /// </summary>
        private IEnumerator timeoutCoroutine;
        private bool openAnimationCompleted = false;
        private bool infoTextColorAnimationActive = false;
        /// <summary>
        /// Blocks LeaveButtonPressed while a play-now request is pending; it is cleared after 5
        /// seconds, or by WinFinished and the error popup just before they leave.
        /// </summary>
        private bool playNowPressed = false;
        /// <summary>
        /// Set after a free-spin booster is won, and reported in the analytics event of the next
        /// spin.
        /// </summary>
        private bool earnedFreeSpin = false;
        /// <summary>
        /// Chip balance captured at Start, which the win view shows as the starting amount.
        /// </summary>
        private long beforeChips;

        protected override void Start()
        {
            base.Start();

            // Both listeners are removed in OnDestroy, so a destroyed view receives no further
            // spin or join-table callbacks.
            questEventSpinSignal.AddListener(OnQuestEventSpinSignal);
            joinTableSignal.AddListener(OnJoinTableSignal);

            beforeChips = userModel.user.chips;

            QuestEventResponse response = gameModel.questEventResponse;
            if (response.isSuccess())
            {
                // Example: with a remaining time of 48765 seconds, the expiry falls 13 h 32 min 45
                // s after the response was received.
                expirationDate = response.receiveTime.AddSeconds(response.WOFEvent.remainingTime);

                WheelOfFortuneRotation rotation = gameObject.GetComponent<WheelOfFortuneRotation>();
                // The rotation component reports back through these three callbacks, which drive
                // the rest of the spin flow.
                rotation.Initialize(SpinStarted, SpinFinished, SpinBlocked);

                WheelOfFortuneRewards rewards = gameObject.GetComponent<WheelOfFortuneRewards>();
                rewards.SetOuterWheelRewards(response.WOFEvent.spinnerValues);
                // The multiplier shows only when the event has expired, a spin is still available
                // and the event isn't marked completed.
                bool isFreeSpinMultiplierActive = response.IsExpired && response.CanSpin && !response.WOFEvent.isCompleted;
                rewards.SetInnerWheelRewards(response.WOFEvent.boosterValues, isFreeSpinMultiplierActive);

                WheelOfFortuneQuests quests = gameObject.GetComponent<WheelOfFortuneQuests>();
                quests.SetQuests(response.WOFEvent.quests, gameModel.questInfoResponse, response.IsExpired, false, false);

                // Each wing title hides once its spin is earned (free spin on the left, boost spin
                // on the right), or when the event has expired.
                leftWingTitle.SetActive(!response.FreeSpinEarned && !response.IsExpired);
                rightWingTitle.SetActive(!response.BoostSpinEarned && !response.IsExpired);

                // The countdown runs only while the event is neither completed nor expired.
                bool isFrozenActive = !response.WOFEvent.isCompleted && !response.IsExpired;
                countdownPanel.SetActive(isFrozenActive);
                if (isFrozenActive)
                {
                    durationText.gameObject.SetActive(true);
                    durationHeader.SetActive(true);
                    levelLimit.SetActive(false);
                    StartCoroutine(DurationCountdown());
                }

                // With a spin available, the leave and play-now buttons are hidden; the back
                // button still reaches LeaveButtonPressed.
                if (response.CanSpin)
                {
                    leaveButton.SetActive(false);
                    playNowButton.SetActive(false);
                }
            }
            else
            {
                // Unsuccessful response: the embedded JSON fills the wheel and quests, the
                // multiplier stays off, and the level-limit notice replaces the countdown.
                QuestEventResponse fakeResponse = JsonUtility.FromJson<QuestEventResponse>(fakeResponseString);

                WheelOfFortuneRotation rotation = gameObject.GetComponent<WheelOfFortuneRotation>();
                rotation.Initialize(SpinStarted, SpinFinished, SpinBlocked);

                WheelOfFortuneRewards rewards = gameObject.GetComponent<WheelOfFortuneRewards>();
                rewards.SetOuterWheelRewards(fakeResponse.WOFEvent.spinnerValues);
                rewards.SetInnerWheelRewards(fakeResponse.WOFEvent.boosterValues, false);

                WheelOfFortuneQuests quests = gameObject.GetComponent<WheelOfFortuneQuests>();
                quests.SetQuests(fakeResponse.WOFEvent.quests, gameModel.questInfoResponse, false, true, false);

                durationText.gameObject.SetActive(false);
                durationHeader.SetActive(false);
                levelLimit.SetActive(true);
            }

            SetInfoText();

            // Half a second later, either the open animation or the rules panel appears, depending
            // on the PlayerPrefs key.
            StartCoroutine(LateOpenAnimation(0.5f));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            questEventSpinSignal.RemoveListener(OnQuestEventSpinSignal);
            joinTableSignal.RemoveListener(OnJoinTableSignal);
        }

        public void LeaveButtonPressed()
        {
            // Ignored while a play-now request is pending, so that a lobby transition isn't
            // started on top of the table join opened by OnJoinTableSignal.
            if (playNowPressed)
                return;

            playNowButton.GetComponentInChildren<Button>().enabled = false;
            audioManager.StopMusic("WOF music");
            // Runs after the transition and turns the root components back on.
            System.Action callback = delegate
            {
                RootComponents rootComponents = FindObjectOfType<RootComponents>();
                rootComponents.SetActiveRootComponents(true);
            };
            AnimatedSceneTransition.OpenScene(SceneMeta.Type.LOBBY, callback, TransitionType.Curtain, null);
        }

        public void RulesButtonPressed()
        {
            // Alpha 0 hides the whole wheel behind the rules panel without disabling it;
            // RulesCloseButtonPressed sets it back to 1.
            gameObject.GetComponent<CanvasGroup>().alpha = 0;
            infoPanel.SetActive(true);
        }

        public void PlayNowButtonPressed()
        {
            // The table join type is recorded in the game model before the play-now request is
            // dispatched.
            gameModel.tableJoinType = "lucky_spin_play_now";
            playNowButton.GetComponentInChildren<Button>().enabled = false;
            playNowPressed = true;
            // After 5 seconds, leaving is allowed again even if no join-table signal has arrived.
            StartCoroutine(ResetPlayNowPressed());
            audioManager.StopMusic("WOF music");
            playNowRequestSignal.Dispatch();
        }

        public void CollectButtonPressed()
        {
            // This reads spinResponse, so it is valid only after a spin response;
            // RewardCollectAnimationFinished sets the Collect trigger once the box animation ends.
            gameObject.GetComponent<WheelOfFortuneRewardBoxAnimation>().CollectRewards(RewardCollectAnimationFinished, spinResponse.isBoosterActive);
            collectButton.SetActive(false);
        }

        public void RulesCloseButtonPressed(float delay)
        {
            gameObject.GetComponent<CanvasGroup>().alpha = 1;
            infoPanel.SetActive(false);

            // Only the first close writes the key and starts the open animation, because the first
            // opening showed the rules panel in place of that animation; later closes only restore
            // the view.
            if (!PlayerPrefs.HasKey(wheelOfFortuneInfoKey))
            {
                PlayerPrefs.SetInt(wheelOfFortuneInfoKey, 1);
                StartCoroutine(LateOpenAnimation(delay));
            }
        }

        public void OpenAnimationFinished()
        {
            // Runs only once; it can be reached both directly and through AnimateGlow when the
            // event is completed.
            if (openAnimationCompleted)
                return;
            
            gameObject.GetComponent<WheelOfFortuneLights>().ActivatePreSpinLightsAnimation();

            infoText.gameObject.SetActive(true);
            QuestEventResponse response = gameModel.questEventResponse;
            // Rotation is enabled only when the response is successful and allows a spin;
            // otherwise it stays disabled.
            if (response.isSuccess() && response.CanSpin)
            {
                gameObject.GetComponent<WheelOfFortuneRotation>().EnableRotation();
            }

            openAnimationCompleted = true;
            audioManager.PlayMusic("WOF music");
        }

        public void CollectAnimationFinished()
        {
            // The win view compares the chips captured at Start with the current balance, then
            // calls WinFinished, which leaves to the lobby.
            winView.Present(userModel.user.uid, beforeChips, userModel.user.chips, WinFinished);
        }

        public void EndSpinAnimationFinished()
        {
            // After the end-spin animation, the reward box shows the chip and booster results;
            // when it finishes, RewardPresentAnimationFinished chooses between another spin and
            // the collect button.
            gameObject.GetComponent<WheelOfFortuneRewardBoxAnimation>().AnimateRewards(spinResponse.earnedChips, spinResponse.chipResult, spinResponse.boosterResult, spinResponse.isBoosterActive, RewardPresentAnimationFinished);
        }

        public void AnimateLeftShinings()
        {
            QuestEventResponse response = gameModel.questEventResponse;
            // The left sidebar shows quests 0 to 2 of the response.
            const int questCount = 3;
            Boolean[] leftQuestsCompleted = new Boolean[questCount];

            bool tempCompleted = true;
            // Without a successful response, every light stays off and the shine sound plays.
            if (response == null || !response.isSuccess())
            {
                for (int i = 0; i < questCount; i++)
                    leftQuestsCompleted[i] = false;
                
                tempCompleted = false;
            }
            else
            {
                int actualQuestCount = response.WOFEvent.quests.Length;
                // The loop stops at the real quest count, so with only 2 quests the third flag
                // stays false. tempCompleted drops only for quests that are checked, so if all
                // quests are completed, or there are none, no sound plays.
                for (int i = 0; i < questCount && i < actualQuestCount; i++)
                {
                    Quest quest = response.WOFEvent.quests[i];
                    leftQuestsCompleted[i] = quest.isCompleted;
                    tempCompleted &= quest.isCompleted;
                }
            }
            
            WheelOfFortuneQuests quests = gameObject.GetComponent<WheelOfFortuneQuests>();
            StartCoroutine(quests.LeftShiningAnimation(leftQuestsCompleted));
            
            if (!tempCompleted)
                audioManager.PlaySfx("WOF sidebar shine", true);
        }

        public void AnimateRightShinings()
        {
            QuestEventResponse response= gameModel.questEventResponse;
            // The right sidebar shows quests 3 to 5.
            const int questCount = 3;
            Boolean[] rightQuestsCompleted = new Boolean[questCount];

            bool tempCompleted = true;
            if (response == null || !response.isSuccess())
            {
                for (int i = 0; i < questCount; i++)
                    rightQuestsCompleted[i] = false;
                
                tempCompleted = false;
            }
            else
            {
                int actualQuestCount = response.WOFEvent.quests.Length;
                // Index i maps to quest i + 3. With 4 quests only the first flag is set; with 3 or
                // fewer none are checked, tempCompleted stays true and no sound plays.
                for (int i = 0; i < questCount && i + questCount < actualQuestCount; i++)
                {
                    Quest quest = response.WOFEvent.quests[i + questCount];
                    rightQuestsCompleted[i] = quest.isCompleted;
                    tempCompleted &= quest.isCompleted;
                }
            }
            
            WheelOfFortuneQuests quests = gameObject.GetComponent<WheelOfFortuneQuests>();
            StartCoroutine(quests.RightShiningAnimation(rightQuestsCompleted));
            
            if (!tempCompleted)
                audioManager.PlaySfx("WOF sidebar shine", true);
        }

        public void AnimateSidebar()
        {
            audioManager.PlaySfx("WOF sidebar", true);
        }

        public void AnimateSidebarBlip()
        {
            audioManager.PlaySfx("WOF sidebar blip", true);
        }

        public void AnimateChain()
        {
            // The chain sound plays only while the countdown panel is visible.
            if (countdownPanel.activeInHierarchy)
                audioManager.PlaySfx("WOF chain", true);
        }

        public void AnimateBlueArrow()
        {
            audioManager.PlaySfx("WOF blue arrow", true);
        }

        public void AnimateGlow()
        {
            QuestEventResponse response = gameModel.questEventResponse;
            // A completed event also calls OpenAnimationFinished here; that method's guard keeps
            // it to a single run.
            if (response.isSuccess() && response.WOFEvent.isCompleted)
            {
                OpenAnimationFinished();
            }
            // Glows flash only on the sides whose spin has not yet been earned.
            if (!response.FreeSpinEarned)
                AnimateSideGlow(leftGlow);
            if (!response.BoostSpinEarned)
                AnimateSideGlow(rightGlow);
        }

        private void AnimateSideGlow(GameObject glowObject)
        {
            // A glow that is already showing is left alone, so overlapping calls don't start a
            // second chain.
            if (glowObject.activeInHierarchy)
                return;
			
            glowObject.SetActive(true);

            System.Action endCallback = delegate
            {
                glowObject.SetActive(false);
            };

            float duration = 0.5f;

            // Three fade-in and fade-out cycles of 0.5 s per fade, 3 s in all, after which the
            // glow is hidden.
            CoroutineChain.StartChain(StartCoroutine)
                .Add(ViewUtil.FadeCoroutine(glowObject, 0, 1, duration))
                .Add(ViewUtil.FadeCoroutine(glowObject, 1, 0, duration))
                .Add(ViewUtil.FadeCoroutine(glowObject, 0, 1, duration))
                .Add(ViewUtil.FadeCoroutine(glowObject, 1, 0, duration))
                .Add(ViewUtil.FadeCoroutine(glowObject, 0, 1, duration))
                .Add(ViewUtil.FadeCoroutine(glowObject, 1, 0, duration))
                .Add(endCallback)
                .Start();
        }

        private void AnimateInfoTextColor(float duration)
        {
            // The guard keeps a second call from capturing the mid-blink red as the original
            // color.
            if (infoTextColorAnimationActive)
                return;

            infoTextColorAnimationActive = true;

            System.Action endCallback = delegate
            {
                infoTextColorAnimationActive = false;
            };

            Color originalColor = infoText.color;
            float blinkDuration = 0.5f;
            // Three red blinks at 0.5 s per fade, 3 s in all, ending on the color captured above.
            CoroutineChain.StartChain(StartCoroutine)
                .Add(InfoTextColorAnimation(blinkDuration, Color.red))
                .Add(InfoTextColorAnimation(blinkDuration, originalColor))
                .Add(InfoTextColorAnimation(blinkDuration, Color.red))
                .Add(InfoTextColorAnimation(blinkDuration, originalColor))
                .Add(InfoTextColorAnimation(blinkDuration, Color.red))
                .Add(InfoTextColorAnimation(blinkDuration, originalColor))
                .Add(endCallback)
                .Start();
        }

        private IEnumerator InfoTextColorAnimation(float duration, Color targetColor)
        {
            float currentDuration = 0;
            Color initialColor = infoText.color;

            // On the last frame the ratio can pass 1; Color.Lerp clamps it, and the assignment
            // after the loop sets the exact target.
            while (currentDuration < duration)
            {
                currentDuration += Time.deltaTime;
                float ratio = currentDuration / duration;
                infoText.color = Color.Lerp(initialColor, targetColor, ratio);
                yield return null;
            }

            infoText.color = targetColor;
        }

        private void OnJoinTableSignal()
        {
            // Same root-component restore as leaving, but this transition goes to the public game
            // scene.
            System.Action callback = delegate
            {
                RootComponents rootComponents = FindObjectOfType<RootComponents>();
                rootComponents.SetActiveRootComponents(true);
            };
            AnimatedSceneTransition.OpenScene(SceneMeta.Type.PUBLIC_GAME, callback, TransitionType.Curtain, null);
        }

        private void OnQuestEventSpinSignal(QuestEventSpinResponse response)
        {
            // Any response, successful or not, cancels the 5-second timeout started in
            // SpinStarted.
            if (timeoutCoroutine != null)
            {
                StopCoroutine(timeoutCoroutine);
                timeoutCoroutine = null;
            }

            if (!response.isSuccess())
            {
                ShowErrorPopup();
                return;
            }
            QuestEventResponse eventResponse = gameModel.questEventResponse;
            // An empty booster result is replaced by the first booster value, so that it can be
            // found in boosterValues below.
            if (string.IsNullOrEmpty(response.boosterResult))
            {
                response.boosterResult = eventResponse.WOFEvent.boosterValues[0];
            }
            spinResponse = response;

            // IndexOf gives the position of each result in the event's lists, or -1 if it is
            // absent; the rotation then returns the time until the wheel stops.
            int innerIndex = Array.IndexOf(eventResponse.WOFEvent.spinnerValues, response.chipResult);
            int outerIndex = Array.IndexOf(eventResponse.WOFEvent.boosterValues, response.boosterResult);

            WheelOfFortuneRotation rotation = gameObject.GetComponent<WheelOfFortuneRotation>();
            float delay = rotation.StartRealRotation(innerIndex, outerIndex);

            const float postSpinLightsAnimationDuration = 3.0f;
            // Example: with a delay of 8 s, the 3-second post-spin lights start at 5 s and end as
            // the wheel stops.
            StartCoroutine(DelayedPostSpinLightsAnimation(postSpinLightsAnimationDuration, delay - postSpinLightsAnimationDuration));

            SendRewardEvent();

            // Analytics receive the booster only when it is active, together with whether an
            // earlier free-spin booster was won.
            string booster = response.isBoosterActive ? response.boosterResult : string.Empty;
            questEventAnalytics.SendSpinEvent(response.chipResult, booster, earnedFreeSpin);

            // Sparks fire 0.3 s before the stop for every result except an active free-spin
            // booster.
            if (!response.isBoosterActive || !WheelOfFortuneRewards.IsBoosterFreeSpin(response.boosterResult))
            {
                const float sparkDuration = 0.3f;
                StartCoroutine(DelayedSparkParticles(delay - sparkDuration));
            }

            // This check doesn't look at isBoosterActive; a private-table result sets the
            // game-model flag and dispatches the gift signal 3 s later.
            if (WheelOfFortuneRewards.IsBoosterPrivateTable(response.boosterResult))
            {
                featuresAnalytics.SetFeatureUnlockData(FeatureType.private_table, "lucky_spin");
                gameModel.questEventRewardIsPrivateTable = true;
                StartCoroutine(DelayedGiftSignal());
            }
        }

        private IEnumerator DelayedGiftSignal()
        {
            const float giftDelay = 3.0f;
            yield return new WaitForSeconds(giftDelay);
            wheelOfFortuneGiftSignal.Dispatch();
        }

        private void WinFinished()
        {
            playNowPressed = false;
            LeaveButtonPressed();
        }

        /// <summary>
        /// Registered with the rotation component in Start as the callback for the start of a spin.
        /// </summary>
        private void SpinStarted()
        {
            QuestEventResponse eventResponse = gameModel.questEventResponse;
            // If the event's fk flag is set, the event is requested again and the error popup is
            // shown instead of a spin.
            if (eventResponse.WOFEvent.fk)
            {
                questEventRequestSignal.Dispatch();
                ShowErrorPopup();
                return;
            }

            const float fadeDuration = 3.0f;
            audioManager.StopMusicByDecreasingVolume("WOF music", fadeDuration);
            audioManager.PlaySfx("WOF spin", true);
            gameObject.GetComponent<WheelOfFortuneLights>().ActivateSpinLightsAnimation();
            // Buttons and info text are hidden for the spin, then the request goes out and a
            // 5-second timeout waits for OnQuestEventSpinSignal.
            gameObject.GetComponent<Animator>().SetTrigger(spinTrigger);
            infoButton.SetActive(false);
            leaveButton.SetActive(false);
            playNowButton.SetActive(false);
            infoText.gameObject.SetActive(false);
            questEventSpinRequestSignal.Dispatch();
            timeoutCoroutine = TimeoutCoroutine();
            StartCoroutine(timeoutCoroutine);
        }

        private void SpinFinished()
        {
            // An active free-spin booster skips the EndSpin animation and shows the rewards at
            // once; any other result sets the EndSpin trigger.
            if (spinResponse.isBoosterActive && WheelOfFortuneRewards.IsBoosterFreeSpin(spinResponse.boosterResult))
            {
                gameObject.GetComponent<WheelOfFortuneRewardBoxAnimation>().AnimateRewards(spinResponse.earnedChips, spinResponse.chipResult, spinResponse.boosterResult, spinResponse.isBoosterActive, RewardPresentAnimationFinished);
                audioManager.PlaySfx("WOF spin end", true);
            }
            else
            {
                gameObject.GetComponent<Animator>().SetTrigger(endSpinTrigger);
                audioManager.PlaySfx("WOF spin end", true);
            }
        }

        private void SpinBlocked()
        {
            // Ignored until the open animation is done; after that, it flashes the sidebars, glows
            // and info text and plays the blocked sound.
            if (!openAnimationCompleted)
                return;
            
            AnimateLeftShinings();
            AnimateRightShinings();
            AnimateGlow();
            const float duration = 3.0f;
            AnimateInfoTextColor(duration);
            audioManager.PlaySfx("WOF spin blocked", true);
        }

        private void RewardPresentAnimationFinished()
        {
            // An active free-spin booster re-enables rotation for another spin and sets
            // earnedFreeSpin; any other result shows the collect button.
            if (spinResponse.isBoosterActive && WheelOfFortuneRewards.IsBoosterFreeSpin(spinResponse.boosterResult))
            {
                gameObject.GetComponent<WheelOfFortuneRotation>().EnableRotation();
                infoText.gameObject.SetActive(true);

                earnedFreeSpin = true;
            }
            else
            {
                collectButton.SetActive(true);
            }
        }

        private void RewardCollectAnimationFinished()
        {
            gameObject.GetComponent<Animator>().SetTrigger(collectTrigger);
        }

        private void SetInfoText()
        {
            QuestEventResponse response = gameModel.questEventResponse;
            string completeInfoText;
            // The text depends on the response state: unsuccessful, spin available, or challenges
            // still open.
            if (!response.isSuccess())
            {
                completeInfoText = "Keep Playing to reach LEVEL 7 to have exciting challenges & Amazing Rewards.";
            }
            else if (response.CanSpin)
            {
                completeInfoText = "Spin The Wheel, Please!";
            }
            else
            {
                completeInfoText = "Keep playing to complete all challenges for amazing rewards!";
            }
            infoText.text = completeInfoText;
        }

        private void ShowErrorPopup()
        {
            InfoPopup popup = popupManager.GetInfoPopup();
            // If no popup is available, nothing is shown and the view stays as it is.
            if (popup == null)
            {
                return;
            }
            popup.headerText.text = "ERROR!";
            popup.infoText.text = "Can not get response from server. Please try again later.";
            popup.SetButtonText("OK");
            // OK clears playNowPressed so that the leave isn't blocked, then returns to the lobby.
            popup.defaultAction = delegate ()
            {
                playNowPressed = false;
                LeaveButtonPressed();
            };
            popup.Present();
        }

        private IEnumerator DelayedPostSpinLightsAnimation(float duration, float delay)
        {
            yield return new WaitForSeconds(delay);
            gameObject.GetComponent<WheelOfFortuneLights>().ActivatePostSpinLightsAnimation(duration);
        }

        private IEnumerator DelayedSparkParticles(float delay)
        {
            yield return new WaitForSeconds(delay);
            gameObject.GetComponent<WheelOfFortuneRewardBoxAnimation>().AnimateSpark();
        }

        private IEnumerator LateOpenAnimation(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (PlayerPrefs.HasKey(wheelOfFortuneInfoKey))
            {
                gameObject.GetComponent<Animator>().SetTrigger(openTrigger);

                QuestEventResponse response = gameModel.questEventResponse;
                // Expired with no spin left: a sad notification is shown and the info text is
                // cleared. A spin still available: a wink notification is shown instead.
                if (response.isSuccess() && response.IsExpired && !response.CanSpin)
                {
                    notificationView.SetView("You couldn't complete any challenges & missed amazing rewards.", notificationView.samSad);
                    notificationView.Open(0.3f, 0f);
                    infoText.text = String.Empty;
                    audioManager.PlaySfx("WOF missed spin", true);
                }
                else if (response.isSuccess() && response.CanSpin)
                {
                    notificationView.SetView("Congratulation! Lucky Spin Event finished and BIG WINS await you. Let's Spin & be a millionaire!", notificationView.samWink);
                    notificationView.Open(0.3f, 10f);
                }
            }
            else
            {
                // First visit: the rules panel shows instead, and closing it writes the key and
                // runs this coroutine again.
                RulesButtonPressed();
            }
        }

        private IEnumerator DurationCountdown()
        {
            // Example: 48765 s left shows 13:32:45; (int)TotalHours lets hours run past 23, so 27
            // hours shows as 27:05:09 rather than wrapping.
            TimeSpan expireSpan = expirationDate - DateTime.Now;

            WaitForSeconds oneSecWait = new WaitForSeconds(1);

            // The loop ends once the expiry has passed, and the last text written stays on screen.
            while (expireSpan.TotalSeconds >= 0)
            {
                string timeText = string.Format("{0:00}:{1:00}:{2:00}", (int)expireSpan.TotalHours, expireSpan.Minutes, expireSpan.Seconds);
                durationText.text = timeText;

                yield return oneSecWait;

                expireSpan = expirationDate - DateTime.Now;
            }
        }

        private IEnumerator TimeoutCoroutine()
        {
            const float timeout = 5.0f;
            yield return new WaitForSeconds(timeout);
            // If no spin response stops this within 5 s, the error popup appears, and its OK
            // returns to the lobby.
            ShowErrorPopup();
        }

        private void SendRewardEvent()
        {
            QuestEventResponse response = gameModel.questEventResponse;
            string earnedRewardType = spinResponse.isBoosterActive ? "Booster" : "Chips";
            string result = spinResponse.isBoosterActive ? string.Format("[{0},{1}]", spinResponse.chipResult, spinResponse.boosterResult) : string.Format("[{0}]", spinResponse.chipResult);
        }

        private IEnumerator ResetPlayNowPressed()
        {
            const float delay = 5.0f;
            yield return new WaitForSeconds(delay);
            playNowPressed = false;
        }

        /// <summary>
        /// The back button behaves like the leave button, including the play-now guard.
        /// </summary>
        public void HandleBackButton()
        {
            LeaveButtonPressed();
        }
    }
}
