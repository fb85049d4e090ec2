/*
 * Runs the intro login screen. It fits the background and crown to the screen, waits for frame
 * times to settle, then fades in the login buttons and starts a looping gift wiggle. Presses are
 * passed to the mediator given through init, together with analytics events. As a SceneListener
 * registered in Awake, it reports a login error passed with the scene and blocks input while the
 * intro unloads.
 */
using System.Collections.Generic;
using DG.Tweening;
using JetBrains.Annotations;
using MovementEffects;
using net.fendenor.gaminglib.build;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy {
    public class IntroScreenView : View, SceneListener {
        public TextMeshProUGUI versionText;
        public TextMeshProUGUI guestButtonText;
        public Button guestButton;
        public Button facebookButton;
        public Image backgroundImage;
        public Image crownImage;
        public RectTransform innerBackground;
        public Image headerImage;
        public Image featuresImage;
        public float innerBackgroundOpenHeight;
        
        public AnimationCurve scaleCurve;
        public CanvasGroup canvasGroup;

        public static class SceneParameter {
            public const string LOGIN_TYPE  = "LoginType";
            public const string LOGIN_ERROR = "LoginError";
        }

        [SerializeField] private RectTransform fbGift;
        private IntroScreenMediator _mediator;
        [SerializeField] private CanvasGroup innerBgCanvasGroup;
        [SerializeField] private CanvasGroup facebookButtonCanvasGroup;
        [SerializeField] private CanvasGroup guestButtonCanvasGroup;
        [SerializeField] private CanvasGroup additionFeaturesCanvasGroup;

        private bool              isGuestPanelOpen;
        private float             innerBackgroundClosedHeight;
        private Sequence          facebookButtonSequence;

        internal void init(IntroScreenMediator mediator) {
            _mediator = mediator;            
        }
        
        /// <summary>
        /// On Android the background keeps its aspect and envelopes its parent at 1.6 (for example
        /// 1280×800). The closed height is read here, before any guest-panel tween can change it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (BuildInfo.isAndroid()) {
                backgroundImage.preserveAspect = true;
                var aspectRatioFitter = backgroundImage.gameObject.AddComponent<AspectRatioFitter>();
                aspectRatioFitter.aspectRatio = 1.6f;
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
            }

            innerBackgroundClosedHeight = innerBackground.sizeDelta.y;
            this.Register(SceneMeta.Type.INTRO);
        }

        protected override void Start()
        {
            base.Start();
            RepositionCrownImage();

            Timing.RunCoroutine(SceneStartAnimations());
        }

        /// <summary>
        /// Escape, which also covers the Android back button, quits the app from this screen.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }

        /// <summary>
        /// The gift sequence loops forever, so it is killed here; otherwise it would keep tweening
        /// a destroyed transform.
        /// </summary>
        protected override void OnDestroy()
        {
            this.Unregister(SceneMeta.Type.INTRO);

            if (facebookButtonSequence != null) {
                facebookButtonSequence.Kill();
            }
            base.OnDestroy();
        }

        [UsedImplicitly]
        public void FacebookButtonPressed() {
            _mediator.FacebookButtonPressed();
            _mediator.firstUserAnalytics.SendIntroButton("facebook_connect");
        }

        /// <summary>
        /// First press: locks the button, grows the panel to its open height over 0.25 s, then
        /// fades in the header and features. Only when the features fade ends, at about 0.5 s, is
        /// the text changed, the button unlocked and the panel marked open. Second press: continues
        /// as guest.
        /// </summary>
        [UsedImplicitly]
        public void GuestButtonPressed() {
            if (isGuestPanelOpen) {
                _mediator.GuestButtonPressed();
                _mediator.firstUserAnalytics.SendIntroButton("continue_as_guest");
            } else {
                guestButton.interactable = false;
                innerBackground.DOSizeDelta(new Vector2(innerBackground.sizeDelta.x, innerBackgroundOpenHeight), 0.25f);
                headerImage.DOFade(1f, 0.25f).SetDelay(0.25f);
                featuresImage.DOFade(1f, 0.25f).SetDelay(0.25f).OnComplete(() => {
                    guestButtonText.text   = "CONTINUE AS GUEST";
                    isGuestPanelOpen       = true;
                    guestButton.interactable = true;
                    ScaleFacebookButton();
                });
                additionFeaturesCanvasGroup.DOFade(1f, 0.25f).SetDelay(0.3f);
                    
                _mediator.firstUserAnalytics.SendIntroButton("guest_connect");
            }
        }

        private IEnumerator<float> SceneStartAnimations()
        {
            var wait = Timing.RunCoroutine(WaitForStableFrame());
            yield return Timing.WaitUntilDone(wait);
            EnableButtons();
            StartFacebookButtonAnimation();
        }

        /// <summary>
        /// Finishes only after at least 0.5 s and three frames in a row under 0.3 s; a slow frame
        /// resets the run. For frames of 0.1, 0.4, 0.1, 0.1 and 0.1 s, the count goes 1, 0, 1, 2, 3
        /// and elapsed goes 0.1 to 0.8, so it ends after the fifth frame.
        /// </summary>
        private IEnumerator<float> WaitForStableFrame() {
            int count   = 0;
            var elapsed = 0f;
            while (elapsed < 0.5f || count < 3) {
                elapsed += Time.deltaTime;
                if (Time.deltaTime < 0.3f) {
                    count++;
                } else {
                    count = 0;
                }
                yield return 0f;
            }
        }

        public void EnableButtons()
        {
            facebookButtonCanvasGroup.DOFade(1f, 0.15f);
            guestButtonCanvasGroup.DOFade(1f, 0.2f);
            innerBgCanvasGroup.DOFade(1f, 0.25f);
        }

        /// <summary>
        /// Scales the crown position from a 1280×800 layout to the canvas: at 1920×1080, (100, 50)
        /// becomes (150, 67.5). If the background's sizeDelta is non-zero, one axis is stretched
        /// further, x taking priority. For example, width 2000 with sizeDelta.x 200 multiplies x by
        /// 1.1.
        /// </summary>
        private void RepositionCrownImage() {
            var pos = crownImage.rectTransform.anchoredPosition;
            var canvasSize = ViewUtil.GetCanvasSize();
            pos.x = pos.x * canvasSize.x / 1280.0f;
            pos.y = pos.y * canvasSize.y / 800.0f;

            crownImage.rectTransform.anchoredPosition = pos;

            var sizeDelta = backgroundImage.rectTransform.sizeDelta;

            if (sizeDelta.x != 0) {
                var rect                            = backgroundImage.rectTransform.rect;
                var initialWidth                    = rect.width;
                var changePercent                   = sizeDelta.x / initialWidth;
                crownImage.rectTransform.anchoredPosition = new Vector2((crownImage.rectTransform.anchoredPosition.x) * (1f + changePercent), crownImage.rectTransform.anchoredPosition.y);

            } else if (sizeDelta.y != 0) {
                var rect                            = backgroundImage.rectTransform.rect;
                var initialHeight                   = rect.height;
                var changePercent                   = sizeDelta.y / initialHeight;
                crownImage.rectTransform.anchoredPosition = new Vector2(crownImage.rectTransform.anchoredPosition.x, (crownImage.rectTransform.anchoredPosition.y) * (1f + changePercent));
            }
        }

        /// <summary>
        /// Hops the gift up 5, wiggles it through -10, 15 and -18 degrees back to 0, drops it, then
        /// spends 2 s on a scale tween to 1. The whole sequence repeats without end.
        /// </summary>
        public void StartFacebookButtonAnimation()
        {
            facebookButtonSequence = DOTween.Sequence().Join(fbGift.DOAnchorPosY(5f, duration: 0.05f))
                                    .Append(fbGift.DORotate(new Vector3(0, 0, -10), duration: 0.15f))
                                    .Append(fbGift.DORotate(new Vector3(0, 0, 15), duration: 0.16f))
                                    .Append(fbGift.DORotate(new Vector3(0, 0, -18), duration: 0.17f))
                                    .Append(fbGift.DORotate(new Vector3(0, 0, 0), duration: 0.18f))
                                    .Append(fbGift.DOAnchorPosY(0, duration: 0.4f))
                                    .Append(fbGift.DOScale(1, 2f))
                                    .SetLoops(-1)
                                    .PrependInterval(1);
        }

        /// <summary>
        /// Pulses the Facebook button to 1.15 and back, 0.45 s each way, without end.
        /// </summary>
        private void ScaleFacebookButton() {
            facebookButton.transform.DOScale(1.15f, duration: 0.45f).SetEase(Ease.InCirc).SetLoops(-1, LoopType.Yoyo);
        }

        /// <summary>
        /// Part of SceneListener; the intro has nothing to do on loading or loaded.
        /// </summary>
        public void SceneLoading(SceneMeta.Type type) {
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration) {
        }

        /// <summary>
        /// A login error passed with the scene is reported only when no login or reconnect is still
        /// in progress.
        /// </summary>
        public void SceneShown(SceneMeta.Type type) {
            var loginType = GinCamera.GetParameter<LoginType>(SceneParameter.LOGIN_TYPE);
            var error = GinCamera.GetParameter<Error>(SceneParameter.LOGIN_ERROR);
            
            if (error != null && _mediator.appModel.loginStatus != LoginState.LOGIN_INPROGRESS && _mediator.appModel.loginStatus != LoginState.RECONNECT_INPROGRESS) {
                _mediator.OnLoginFailed(loginType, error);
            }
        }

        /// <summary>
        /// Blocks input on the whole screen as soon as the intro starts to unload.
        /// </summary>
        public void SceneUnloading(SceneMeta.Type type) {
            if (type.IsIntro()) {
                canvasGroup.interactable = false;
            }
        }

        public void SceneUnloaded(SceneMeta.Type type) {
        }
    }
}
