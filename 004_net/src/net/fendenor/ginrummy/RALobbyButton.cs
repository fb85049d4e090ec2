/*
 * Shows a lobby button for stepped rewarded-ad rewards, animates it with DOTween and sends
 * ad-performance tracking events. OnEnable runs a refresh, subscribes to the reward-completed and
 * ad-data signals and registers as a lobby scene listener; OnDisable kills the animations and
 * undoes all three. SetRemainingTime is the shared refresh. It decides visibility from the
 * ad-enabled flag and the lobby_button data, rebuilds the header loop, and either shows READY or
 * starts a countdown. A press opens a popup, and a completed "lobby" ad claims the reward,
 * refreshes and shows a notification 1.5 seconds later.
 */
using System;
using System.Collections;
using DG.Tweening;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.gaminglib.util;
using UnityEngine;
using Wellezo.GinRummyPlus.Analytics;
using TMPro;

namespace net.fendenor.ginrummy {
    public class RALobbyButton : strange.extensions.mediation.impl.View, SceneListener {
        /// <summary>
        /// TextMeshPro sprite tags placed before the amount in the header's "GET" text; the image
        /// each index shows comes from the text's sprite asset.
        /// </summary>
        private const string gemSprite = "<sprite=0>";
        private const string coinSprite = "<sprite=1>";

        [SerializeField] private TextMeshProUGUI headerText;
        [SerializeField] private TextMeshProUGUI countdownText;

        [SerializeField] private RectTransform iconRT;
        [SerializeField] private RectTransform iconTopRT;
        [SerializeField] private RectTransform shiningRT;

        [SerializeField] private Countdown countdown;

        [SerializeField] private CanvasGroup canvasGroup;

        /// <summary>
        /// Cached and reused by every DelayedDisplay run.
        /// </summary>
        WaitForSeconds fiveSec = new WaitForSeconds(5f);

        private Sequence headerTextSequence;
        private Sequence countdownTextSequence;
        /// <summary>
        /// Non-null means the icon loop is running, and StartAnimationSequence checks this, so
        /// StopAnimations sets it back to null; the two text sequences are only killed and later
        /// replaced.
        /// </summary>
        private Sequence animationSequence;

        [Inject]
        public IPopupManager popupManager { get; set; }

        [Inject]
        public INotificationManager notificationManager { get; set; }

        [Inject]
        public RewardedAdCompletedSignal rewardedAdCompletedSignal { get; set; }

        [Inject]
        public VideoAdModel videoAdModel { get; set; }

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public AdDataUpdatedSignal adDataUpdatedSignal { get; set; }

        [Inject]
        public IZTrackManager zTrackManager { get; set; }

        [Inject]
        public ZTrackHelper zTrackHelper { get; set; }

        [Inject]
        public RewardedAdManager rewardedAdManager { get; set; }

        protected override void OnEnable() {
            base.OnEnable();

            SetRemainingTime();
            rewardedAdCompletedSignal.AddListener(OnRewardedAdComplete);
            adDataUpdatedSignal.AddListener(OnAdDataUpdate);
            PeakDirectorExtension.Register(this, SceneMeta.Type.LOBBY);
        }

        protected override void OnDisable() {
            // Clearing animationSequence here lets the next OnEnable start a fresh icon loop.
            StopAnimations();

            base.OnDisable();
            rewardedAdCompletedSignal.RemoveListener(OnRewardedAdComplete);
            adDataUpdatedSignal.RemoveListener(OnAdDataUpdate);
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.LOBBY);
        }

        private void StopAnimations() {
            if (headerTextSequence != null) {
                headerTextSequence.Kill();
            }
            if (countdownTextSequence != null) {
                countdownTextSequence.Kill();
            }
            if (animationSequence != null) {
                animationSequence.Kill();
                animationSequence = null;
            }
        }

        private void OnAdDataUpdate() {
            SetRemainingTime();
        }

        public void OnPressed() {
            RALobbyButtonPopup popup = popupManager.GetRALobbyButtonPopup();
            popup.SetPopup(videoAdModel.data.lobby_button);
            popup.Present();
            // SendAdPerformanceEvent sends this only when the countdown has run out and a current
            // step exists.
            SendAdPerformanceEvent("lobby_click");
        }

        private void OnRewardedAdComplete(string triggeredBy) {
            // Only ads triggered by "lobby" are handled; any other trigger string is ignored.
            if (!triggeredBy.Equals("lobby")) {
                return;
            }
            videoAdModel.data.lobby_button.RewardClaimed();
            SetRemainingTime();

            // Started on the injected runner. DelayedDisplay instead uses this component's
            // StartCoroutine, which Unity stops when the object is disabled.
            coroutineRunner.startCoroutine(DelayedNotification());
        }

        private IEnumerator DelayedNotification() {
            yield return new WaitForSeconds(1.5f);

            // Checked again because the data can change during the 1.5-second wait.
            if (videoAdModel == null || videoAdModel.data == null || videoAdModel.data.lobby_button == null) {
                yield break;
            }

            VideoAdLobbyButton.Step previousStep = videoAdModel.data.lobby_button.GetPreviousStep();
            if (previousStep == null) {
                yield break;
            }

            // Example: a previous step of 50 coins followed by a gem step gives "You collected 50
            // coins.\nWatch another one for more gems." An amount of 1 drops the "s". The second
            // sentence's plural follows the current step's amount, and without a current step only
            // the first sentence is shown.
            string previousRewardType = previousStep.reward.IsGem ? "gem" : "coin";
            string previousPlural = previousStep.reward.amount > 1 ? "s" : string.Empty;
            string message = string.Format("You collected {0} {1}{2}.", previousStep.reward.amount.ToString(), previousRewardType, previousPlural);

            VideoAdLobbyButton.Step currentStep = videoAdModel.data.lobby_button.GetCurrentStep();
            if (currentStep != null) {
                string currentRewardType = currentStep.reward.IsGem ? "gem" : "coin";
                string currentPlural = currentStep.reward.amount > 1 ? "s" : string.Empty;
                string secondMessage = string.Format("\nWatch another one for more {0}{1}.", currentRewardType, currentPlural);

                message = string.Format("{0}{1}", message, secondMessage);
            }

            notificationManager.ShowNotification(message, Notification.defaultTimeout, Notification.NotificationId.Congratulation);
        }

        private void Show() {
            if (canvasGroup == null) {
                return;
            }

            canvasGroup.alpha = 1;
            canvasGroup.blocksRaycasts = true;
        }

        private void Hide() {
            // Zero alpha and no raycasts hide the button and stop clicks while the object stays
            // active, so its listeners and scene callbacks keep running.
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
        }

        private void SetRemainingTime() {
            // Checks run in this order: ads disabled, then missing, completed or not-shown lobby
            // data, then no current step. Any of them hides the button and ends the refresh.
            if (!RewardedAdManager.IsAdEnabled) {
                Hide();
                return;
            }

            if (videoAdModel == null || videoAdModel.data == null || videoAdModel.data.lobby_button == null
                || videoAdModel.data.lobby_button.is_completed || !videoAdModel.data.lobby_button.show) {
                Hide();
                return;
            }

            VideoAdLobbyButton.Step currentStep = videoAdModel.data.lobby_button.GetCurrentStep();
            if (currentStep == null) {
                // Marking the data completed makes later refreshes hide at the earlier check.
                videoAdModel.data.lobby_button.is_completed = true;
                Hide();
                return;
            }

            // When the "lobby" ad isn't loaded yet, the button still appears, but only after five
            // seconds.
            if (rewardedAdManager.IsLoaded("lobby")) {
                Show();
            } else {
                StartCoroutine(DelayedDisplay());
            }

            if (headerTextSequence != null) {
                headerTextSequence.Kill();
            }

            // Step 1 shows a fixed "FREE COINS" header. Later steps loop forever: fade out 0.3 s,
            // show FREE GEMS or FREE COINS, hold 3 s, fade out, show "GET" with the currency
            // sprite and formatted amount, hold 3 s. The fade-ins are started inside the
            // callbacks, so they are separate tweens not owned by the sequence.
            if (videoAdModel.data.lobby_button.current_step == 1) {
                headerText.text = "FREE COINS";
            } else {
                headerTextSequence = DOTween.Sequence()
                .Append(headerText.DOFade(0, 0.3f).OnComplete(() => {
                    string rewardType = currentStep.reward.IsGem ? "FREE GEMS" : "FREE COINS";
                    headerText.text = rewardType;
                    headerText.DOFade(1, 0.3f);
                }))
                .AppendInterval(3)
                .Append(headerText.DOFade(0, 0.3f).OnComplete(() => {
                    string currencyIconSprite = currentStep.reward.IsGem ? gemSprite : coinSprite;
                    headerText.text = string.Format("GET  {0}{1}", currencyIconSprite, TextUtil.GetFormattedChipString(currentStep.reward.amount, ",", false, true, true, false));
                    headerText.DOFade(1, 0.3f);
                }))
                .AppendInterval(3)
                .SetLoops(-1);
            }

            if (countdownTextSequence != null) {
                countdownTextSequence.Kill();
            }

            // Seconds left in the step are the step's wait minus the time since it began. Example:
            // 600 − 450.7 = 149.3, so the countdown starts at 149 because the cast through long
            // drops the fraction. A result of 0 or less means READY at once.
            double remainingTime = videoAdModel.data.lobby_button.remaining_time_to_next_step - (System.DateTime.Now - videoAdModel.data.lobby_button.stepStartTime).TotalSeconds;
            if (remainingTime <= 0) {
                countdownText.text = "READY";
                StartCountdownTextSequence();
            } else {
                Action countdownCompleteCallback = () => {
                    countdownText.text = "READY";
                    StartCountdownTextSequence();
                };
                countdown.SetRemainingTime((float)(long)remainingTime);
                countdown.StartCountdown(countdownCompleteCallback);
            }

            // Does nothing if the icon loop is already running, so repeated refreshes don't stack
            // loops.
            StartAnimationSequence();
        }

        private IEnumerator DelayedDisplay() {
            yield return fiveSec;
            Show();
        }

        private Sequence GetIconKnockSequence() {
            // Rocks the top icon to −10°, −2°, −10° and back to 0° over 1.6 s; OnComplete snaps
            // the angle to exactly zero.
            return DOTween.Sequence().Append(iconTopRT.DOLocalRotate(new Vector3(0, 0, -10), 0.45f)).SetEase(Ease.InSine)
                            .Append(iconTopRT.DOLocalRotate(new Vector3(0, 0, -2), 0.4f)).SetEase(Ease.OutSine)
                            .Append(iconTopRT.DOLocalRotate(new Vector3(0, 0, -10), 0.4f)).SetEase(Ease.InSine)
                            .Append(iconTopRT.DOLocalRotate(new Vector3(0, 0, 0), 0.35f)).SetEase(Ease.OutQuad)
                            .OnComplete(() => {
                                iconTopRT.localEulerAngles = new Vector3(0, 0, 0);
                            });
        }

        private Sequence GetIconJumpSequence() {
            // Start positions are captured when the sequence is built and reused on every loop of
            // the parent sequence. Both icons rise 30 units in 0.2 s, drop back in 0.35 s with a
            // bounce, and are reset to those positions on completion.
            float iconPosY = iconRT.anchoredPosition.y;
            float iconTopPosY = iconTopRT.anchoredPosition.y;

            int jumpY = 30;

            return DOTween.Sequence()
                .Append(iconRT.DOLocalMoveY(iconPosY + jumpY, 0.2f, false).SetEase(Ease.OutCubic))
                .Join(iconTopRT.DOLocalMoveY(iconTopPosY + jumpY, 0.2f, false).SetEase(Ease.OutCubic))
                .Append(iconRT.DOLocalMoveY(iconPosY, 0.35f, false).SetEase(Ease.OutBounce))
                .Join(iconTopRT.DOLocalMoveY(iconTopPosY, 0.35f, false).SetEase(Ease.OutBounce))
                .OnComplete(() => {
                    iconRT.anchoredPosition = new Vector2(iconRT.anchoredPosition.x, iconPosY);
                    iconTopRT.anchoredPosition = new Vector2(iconTopRT.anchoredPosition.x, iconTopPosY);
                });
        }

        private Sequence GetShiningSequence() {
            RectTransform myContainerRT = (RectTransform)shiningRT.parent;
            // Half the container width plus half the shine width. For example, a 400-wide
            // container and a 100-wide shine give a sweep from −250 to 250.
            float targetPosX = myContainerRT.rect.width / 2 + (shiningRT.sizeDelta.x) / 2;

            return DOTween.Sequence()
                .AppendCallback(() => {
                    shiningRT.gameObject.SetActive(true);
                    shiningRT.anchoredPosition = new Vector2(-targetPosX, 0);
                })
                .AppendInterval(0.1f)
                .Append(shiningRT.DOLocalMoveX(targetPosX, 0.7f, false))
                .AppendCallback(() => {
                    shiningRT.gameObject.SetActive(false);
                });
        }

        private void StartAnimationSequence() {
            if (animationSequence != null) {
                return;
            }

            // One loop lasts about 6.95 s (shine 0.8 s, jump 0.55 s, knock 1.6 s, then a 4 s
            // pause) and repeats forever.
            animationSequence = DOTween.Sequence()
               .Append(GetShiningSequence())
               .Append(GetIconJumpSequence())
               .Append(GetIconKnockSequence())
               .AppendInterval(4)
               .SetLoops(-1);
        }

        private void StartCountdownTextSequence() {
            // Pulses the countdown text to 1.25× and back three times (1.8 s), waits 3 s, and
            // repeats forever.
            countdownTextSequence = DOTween.Sequence()
            .Append(
                DOTween.Sequence()
                .Append(countdownText.transform.DOScale(1.25f, 0.3f))
                .Append(countdownText.transform.DOScale(1f, 0.3f))
                .SetLoops(3)
            )
            .AppendInterval(3)
            .SetLoops(-1);
        }

        private void SendAdPerformanceEvent(string state) {
            // Tracks only when the reward is ready, meaning data is present, no time is left in
            // the step and a current step exists; otherwise nothing is sent.
            if (videoAdModel.data == null || videoAdModel.data.lobby_button == null) {
                return;
            }

            double remainingTime = videoAdModel.data.lobby_button.remaining_time_to_next_step - (System.DateTime.Now - videoAdModel.data.lobby_button.stepStartTime).TotalSeconds;
            if (remainingTime > 0) {
                return;
            }

            VideoAdLobbyButton.Step currentStep = videoAdModel.data.lobby_button.GetCurrentStep();
            if (currentStep == null) {
                return;
            }

            string currencyType = currentStep.reward.IsGem ? "gem" : "coin";
            string rewardBucket = zTrackHelper.GetAdReward(currentStep.reward.amount, currencyType);

            // The taxonomy carries ad type, placement, step number, the state passed in ("see" or
            // "lobby_click") and the user's chip/gem level, and the reward bucket is sent
            // alongside it.
            Wellezo.Dravalin.Services.Track.Taxonomy taxonomy = new Wellezo.Dravalin.Services.Track.Taxonomy("rewarded", "lobby",
                videoAdModel.data.lobby_button.current_step.ToString(), state, zTrackHelper.GetUserChipGemLevel());

            zTrackManager.SendAdPerformanceEvent(taxonomy, rewardBucket);
        }

        public void SceneLoading(SceneMeta.Type type) {
        }

        public void SceneUnloading(SceneMeta.Type type) {
        }

        public void SceneUnloaded(SceneMeta.Type type) {
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration) {
        }

        public void SceneShown(SceneMeta.Type type) {
            // Skips other scenes and a button that is inactive in the hierarchy; a button hidden
            // only by its CanvasGroup still counts as active.
            if (!type.IsLobby() || !gameObject.activeInHierarchy) {
                return;
            }

            SendAdPerformanceEvent("see");
        }
    }
}
