/*
 * Top-level inbox screen that forwards collect-coins data and the unread message count to its
 * tabs, and closes by unloading the top scene. From Awake until OnDestroy it listens for scene
 * events of the buy-coins type. It turns transparent while that scene is shown and opaque again
 * once it unloads.
 */
using System.Collections.Generic;
using net.fendenor.ginrummy.director;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class InboxView : View, IBackButtonHandler, SceneListener
    {
        [SerializeField]
        private CollectCoinsTab collectCoinsTabView;
        [SerializeField]
        private MessageTab messageTabView;
        [SerializeField] 
        private CanvasGroup canvasGroup;
        protected override void Awake()
        {
            base.Awake();
            
            PeakDirectorExtension.Register(this, SceneMeta.Type.BUY_COINS);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            PeakDirectorExtension.Unregister(this, SceneMeta.Type.BUY_COINS);
        }

        public void CloseInbox()
        {
            GinCamera.UnloadTopScene();
        }

        public void UpdateCollectCoinsTab(List<CollectCoinsData> inbox, int shareCount, int giftCount)
        {
            // Share and gift counts are set before the list is loaded into the tab.
            collectCoinsTabView.UpdateShareAndGiftCount(shareCount, giftCount);
            collectCoinsTabView.LoadData(inbox);
        }

        public void UpdateMessageTabCount(int unreadCount)
        {
            messageTabView.UpdateTabCount(unreadCount);
        }

        public void HandleBackButton()
        {
            CloseInbox();
        }

        /// <summary>
        /// Loading, loaded and unloading events need no handling here; the listener interface
        /// requires these methods.
        /// </summary>
        public void SceneLoading(SceneMeta.Type type)
        {

        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {

        }

        public void SceneShown(SceneMeta.Type type)
        {
            // Only alpha changes; the interactable and raycast settings of canvasGroup are left as
            // they are.
            if (PeakDirectorExtension.IsBuyCoins(type))
            {
                canvasGroup.alpha = 0;
            }
        }

        public void SceneUnloading(SceneMeta.Type type)
        {

        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
            if (PeakDirectorExtension.IsBuyCoins(type))
            {
                canvasGroup.alpha = 1;
            }
        }
    }
}
