/*
 * Slides a not-enough-chips banner in when it starts, and takes it out again on close, on reload,
 * after 20 seconds, or when the lobby scene unloads. Show registers it as a lobby scene listener
 * and starts the timeout. Hide cancels that timeout and slides the banner up. Only after the slide
 * finishes does it unregister and destroy the object.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using net.fendenor.gaminglib.logger;
using net.fendenor.ginrummy.billing;
using net.fendenor.ginrummy.director;
using strange.extensions.mediation.impl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class NotEnoughChipsNotification : View, SceneListener
    {
        [SerializeField]
        private TextMeshProUGUI notificationMessage;

        [SerializeField]
        private TextMeshProUGUI notificationButtonText;
        
        private RectTransform selfTransform;

        private CoroutineHandle timeoutCoroutineHandle;

        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public UserModel userModel { get; set; }

        protected override void Start()
        {
            base.Start();
            notificationMessage.text = "Unfortunately, you can't afford to continue to play at that table.\nYou may reload & keep on playing!";
            notificationButtonText.text = "Reload\nNow!";
            selfTransform = GetComponent<RectTransform>();
            Show();
        }

        private void Show()
        {
            gameObject.SetActive(true);
            PeakDirectorExtension.Register(this, SceneMeta.Type.LOBBY);
            selfTransform.DOAnchorPosY(0f, 0.5f);
            // The handle is kept so Hide can stop the timeout when the banner closes another way.
            timeoutCoroutineHandle = Timing.RunCoroutine(CloseAfterDelay(20f));
            logger.I("Show NotEnoughChipsNotification");
        }

        private void Hide()
        {
            logger.I("Hide NotEnoughChipsNotification");
            // A default handle means no timeout is pending; clearing it after the kill makes a
            // later Hide skip this step.
            if (timeoutCoroutineHandle != new CoroutineHandle())
            {
                Timing.KillCoroutines(timeoutCoroutineHandle);
                timeoutCoroutineHandle = new CoroutineHandle();
            }
            // Unregistering and destroying wait for the slide, so the banner stays visible while
            // it moves out.
            selfTransform.DOAnchorPosY(250, 0.4f).OnComplete(() =>
            {
                PeakDirectorExtension.Unregister(this, SceneMeta.Type.LOBBY);
                Destroy(gameObject);
            });
        }

        public void CloseButtonPressed()
        {
            Hide();
        }

        public void ReloadButtonPressed()
        {
            BuyCoinsView.PresentBuyCoinsView("NotEnoughChipsNotification", false);
            // Tags the coming shop purchase as a lobby reload before the banner goes away.
            userModel.purchaseModel = new PurchaseModel("lobby", "reload", "shop");
            Hide();
        }

        private IEnumerator<float> CloseAfterDelay(float delay)
        {
            yield return Timing.WaitForSeconds(delay);
            Hide();
        }

        #region SceneListener
        public void SceneLoading(SceneMeta.Type type)
        {
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
        }

        public void SceneShown(SceneMeta.Type type)
        {
        }

        /// <summary>
        /// Leaving the lobby dismisses the banner along with it.
        /// </summary>
        public void SceneUnloading(SceneMeta.Type type)
        {
            Hide();
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }
        #endregion
    }
}
