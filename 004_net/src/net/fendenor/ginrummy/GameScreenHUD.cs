/*
 * Game-scene HUD that places the knock, pass and gin buttons over the table info, slides the
 * bottom panel, shows a connection-status light and plays envelope animations for friend requests.
 * OnEnable and OnDisable pair the scene registrations with the socket and friendship listeners, so
 * these callbacks arrive only while the HUD is enabled. The red glow runs as a coroutine held in
 * glowCoroutine, and the delayed green fade-out checks that field before it runs. The canvas group
 * is hidden while the chest scene loads and restored when the game scene is shown right after it.
 */
using System.Collections;
using DG.Tweening;
using net.fendenor.gaminglib.network;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.director;
using net.fendenor.ginrummy.signals;
using net.fendenor.ginrummy.util;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class GameScreenHUD : View, SceneListener
    {
        [Inject]
        public SocketStateChangeSignal socketStateChangeSignal { get; set; }

        [Inject]
        public PlaySendFriendshipSignal playSendFriendshipSignal { get; set; }

        private const string envelopeForward = "Forward";
        private const string envelopeReverse = "Reverse";

        public Canvas canvas;
        public Canvas overlayCanvas;
        public TableInfoButton knockButton;
        public TableInfoButton passButton;
        public TableInfoButton ginButton;
        public TextMeshProUGUI deadwood;
        public GameObject bottomPanel;
        public ProfileView profileView;
        public OpponentView opponentPlayerView;
        public MenuPopup menuPopup;
        public ScorePopup scorePopup;
        public TimeBonusView timeBonusView;
        public FlyerController coinFlyerController;
        public Image connectionStatusImage;
        public Animator envelopeAnimator;
        public GameFinishTypeView gameFinishTypeView;
        public GameObject uiComponents;

        [SerializeField]
        private CanvasGroup canvasGroup;
        
        public GameScreenView gsv;

        private IEnumerator glowCoroutine;

        public void ToMeldScreenTransition()
        {
            CloseDropdownPopups();
        }

        protected override void OnEnable()
        {   
            base.OnEnable();
            
            PeakDirectorExtension.Register(this, SceneMeta.Type.CHEST);
            PeakDirectorExtension.GameSceneRegister(this);
            
            socketStateChangeSignal.AddListener(OnSocketStateChange);
            playSendFriendshipSignal.AddListener(PlaySentFriendshipAnimation);
        }

        protected override void OnDisable()
        {   
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.CHEST);
            PeakDirectorExtension.GameSceneUnregister(this);
            
            base.OnDisable();
            
            socketStateChangeSignal.RemoveListener(OnSocketStateChange);
            playSendFriendshipSignal.RemoveListener(PlaySentFriendshipAnimation);
        }

        public void PositionUIElements()
        {
            var canvasSize = ViewUtil.GetCanvasSize();
            // Viewport coordinates run from 0 to 1. Scaling them by the canvas size and
            // subtracting half of it gives an offset from the canvas centre, nudged by 0.001 and
            // 0.015. Example: on a 1920x1080 canvas, a viewport point of (0.5, 0.6) gives x =
            // 0.499*1920 - 960 = -1.92 and y = 0.585*1080 - 540 = 91.8.
            var position = GinCamera.MainCamera.WorldToViewportPoint(gsv.tableInfo.transform.position);

            var offset = new Vector2((position.x - 0.001f)*canvasSize.x - canvasSize.x * 0.5f, (position.y - 0.015f)*canvasSize.y - canvasSize.y*0.5f);

            knockButton.transform.GetComponent<RectTransform>().anchoredPosition = offset;
            passButton.transform.GetComponent<RectTransform>().anchoredPosition = offset;
            ginButton.transform.GetComponent<RectTransform>().anchoredPosition = offset;
            var ginOffset = new Vector2(0, ginButton.GetComponent<RectTransform>().sizeDelta.y*0.5f);
            var gameFinishTypeOffset = new Vector2(22, 30);
            // The finish-type badge sits half the gin button's height above the shared button
            // offset, plus a fixed shift of 22 by 30.
            gameFinishTypeView.gameObject.transform.GetComponent<RectTransform>().anchoredPosition = offset + ginOffset + gameFinishTypeOffset;

            opponentPlayerView.SetTargetPosition();
            ShowBottomPanel();
        }

        public void CloseDropdownPopups()
        {
            menuPopup.ClosePopup();
            scorePopup.ClosePopup();
            timeBonusView.popup.ClosePopup();
        }

        private void OnSocketStateChange(SocketState state)
        {
            // While disabled, the indicator is hidden and the new state is ignored.
            if (!isActiveAndEnabled)
            {
                connectionStatusImage.gameObject.SetActive(false);
                return;
            }

            // Only AUTHENTICATED counts as connected; every other socket state starts the red
            // glow.
            if (state == SocketState.AUTHENTICATED)
            {
                StopGlowConnectionStatus();
            }
            else
            {
                StartGlowConnectionStatus();
            }
        }

        private void StartGlowConnectionStatus()
        {
            connectionStatusImage.gameObject.SetActive(true);
            // Any running glow is stopped first, so at most one glow coroutine drives the
            // indicator.
            if (glowCoroutine != null)
            {
                StopCoroutine(glowCoroutine);
            }
            glowCoroutine = GlowConnectionStatus();
            StartCoroutine(glowCoroutine);
        }

        private void StopGlowConnectionStatus()
        {
            // With no glow running there is nothing to report, so the indicator is just hidden.
            // Otherwise it turns green and fades out five seconds later.
            if (glowCoroutine == null)
            {
                connectionStatusImage.gameObject.SetActive(false);
                return;
            }
            StopCoroutine(glowCoroutine);
            glowCoroutine = null;
            connectionStatusImage.color = Color.green;
            CoroutineChain.StartChain(StartCoroutine).Delay(5.0f).Add(FadeOutConnectionStatus).Start();
        }

        private IEnumerator GlowConnectionStatus()
        {
            while (true)
            {
                // PingPong moves between 0 and 0.3, so alpha swings between 1 and 0.7. Example: at
                // Time.time 0.4 the input is 0.2 and alpha is 0.8; at 0.8 the input is 0.4, which
                // bounces back to 0.2, again giving 0.8.
                float alpha = 1f - Mathf.PingPong(Time.time * 0.5f, 0.3f);
                connectionStatusImage.color = ViewUtil.GetColorWithAlpha(Color.red, alpha);
                yield return null;
            }
        }

        private void FadeOutConnectionStatus()
        {
            // If the connection dropped again during the five-second wait, glowCoroutine is set
            // once more and the fade is skipped, so the red glow stays visible.
            if (glowCoroutine == null)
            {
                StartCoroutine(ViewUtil.FadeCoroutine(connectionStatusImage.gameObject, 1f, 0f, 1f, null, null));
            }
        }

        void PlaySentFriendshipAnimation()
        {
            // The envelope object is activated before triggering so its Animator can run;
            // "Forward" plays for a sent request and "Reverse" for a received one.
            envelopeAnimator.gameObject.SetActive(true);
            envelopeAnimator.SetTrigger(envelopeForward);
        }

        public void PlayReceivedFriendshipAnimation()
        {
            envelopeAnimator.gameObject.SetActive(true);
            envelopeAnimator.SetTrigger(envelopeReverse);
        }

        public void ShowGameFinishTypeView(bool isOnlyGin)
        {
            gameFinishTypeView.Animate(isOnlyGin);
        }

        public void HideGameFinishTypeView()
        {
            gameFinishTypeView.gameObject.SetActive(false);
        }

        public void HideBottomPanel(bool animate)
        {
            if (animate)
            {
                RectTransform trans = bottomPanel.GetComponent<RectTransform>();
                // Slides the panel down by its own height over 0.5 seconds, then deactivates it;
                // without animation it is deactivated at once.
                trans.DOAnchorPosY(-trans.rect.height, .5f).OnComplete(() => { bottomPanel.SetActive(false); });
            }
            else
            {
                bottomPanel.SetActive(false);
            }
        }

        public void ShowBottomPanel()
        {
            RectTransform trans = bottomPanel.GetComponent<RectTransform>();
            // Pausing any slide-out in progress stops it from finishing and deactivating the panel
            // that is being shown; the position is then reset to the resting point.
            trans.DOPause();
            trans.anchoredPosition = GinRummyConstants.VECTOR_ZERO;
            bottomPanel.SetActive(true);
        }

        public void SceneLoading(SceneMeta.Type type)
        {
            if (type.IsChest())
            {
                // While the chest scene loads, the HUD is made invisible and stops taking taps;
                // SceneShown restores it only for a game scene shown right after the chest.
                canvasGroup.alpha = 0;
                canvasGroup.blocksRaycasts = false;
            }
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
        }

        public void SceneShown(SceneMeta.Type type)
        {
            if (type.IsGame() && GinCamera.GetPreviousScene().IsChest())
            {
                canvasGroup.alpha = 1;
                canvasGroup.blocksRaycasts = true;
            }
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }
    }
}
