/*
 * Puts a UniWebView page into the popup system as an IPopup. The constructor creates the web
 * view's GameObject under the TopCanvas-tagged object and hooks its load and close events.
 * LoadAndConditionalDisplayUrl stores callbacks and a predicate and starts loading; when a load
 * succeeds, CheckAndDisplay asks the predicate and, if it returns true, hands this popup to
 * popupManager. Activate shows the web view, can play an opening sound, follows app pause and
 * resume and registers for scene events, and Deactivate undoes each of these. Navigation to URLs
 * with certain query markers, a close request from the page, or a private game, public game, chest
 * or intro scene closes the popup.
 */
using System.Collections;
using net.fendenor.gaminglib.audio;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.ginrummy.director;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class WebViewPopup : IWebViewPopup, IPopup, SceneListener, IBackButtonHandler
    {
        const string WEBVIEW_GAMEOBJECT_NAME = "WebViewPopup ";

        UniWebView webView;
                    
        System.Action<string> dismissAction;
        System.Action presentAction;
        /// <summary>
        /// Predicate checked after a successful load; while it is null the popup is never shown
        /// automatically.
        /// </summary>
        ShouldPresentOnLoad shouldPresentOnLoad;
        bool shouldPlaySound;
        bool isModal = true;
        bool didHideForBackground;
        /// <summary>
        /// Result of the latest finished load; OnLoadBegin clears it, so it is true only between a
        /// successful completion and the next navigation.
        /// </summary>
        bool loadingDidSucceed;
        
        /// <summary>
        /// The running opening-sound coroutine, or null; PlayOpenSound clears it itself when it
        /// finishes.
        /// </summary>
        IEnumerator soundEnumerator;
        
        [Inject]
        public IPeakLogger logger { get; set; }

        [Inject]
        public IPopupManager popupManager { get; set; }
    
        [Inject]
        public IAudioManager audioManager { get; set; }

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }
        
        PopupPriorty priority;
        
        /// <summary>
        /// Scenes the popup may not stay open in: Activate refuses to show during them, and the
        /// scene callbacks dismiss when one of them loads or is shown.
        /// </summary>
        readonly SceneMeta.Type[] scenesToDismiss =
        {
            SceneMeta.Type.PRIVATE_GAME,
            SceneMeta.Type.PUBLIC_GAME,
            SceneMeta.Type.CHEST,
            SceneMeta.Type.INTRO
        };

        /// <summary>
        /// An object tagged TopCanvas must exist when this runs, because the web view is parented
        /// under its transform.
        /// </summary>
        public WebViewPopup()
        {
            GameObject webViewGameObject = new GameObject(WEBVIEW_GAMEOBJECT_NAME);
            webView = webViewGameObject.AddComponent<UniWebView>();
            webView.OnLoadComplete += OnLoadComplete;
            webView.OnLoadBegin += OnLoadBegin;
            webView.OnWebViewShouldClose += OnWebViewShouldClose;
            webView.SetBackgroundColor(Color.clear);
            webView.SetShowSpinnerWhenLoading(false);
            GameObject topCanvas = GameObject.FindWithTag("TopCanvas");
            webView.transform.SetParent(topCanvas.transform);
        }
        
        public void LoadUrl(string url)
        {
            // Clearing the predicate means this load never leads CheckAndDisplay to show the
            // popup; callbacks stored by an earlier LoadAndConditionalDisplayUrl call stay in
            // place.
            shouldPresentOnLoad = null;
            webView.url = url;
            webView.Load();
        }
        public void LoadAndConditionalDisplayUrl(string url,
                                                 ShouldPresentOnLoad shouldPresentOnLoad,
                                                 System.Action<string> dismissAction = null,
                                                 System.Action presentAction = null,
                                                 bool shouldPlaySound = true)
        {
            this.dismissAction = dismissAction;
            this.presentAction = presentAction;
            this.shouldPresentOnLoad = shouldPresentOnLoad;
            this.shouldPlaySound = shouldPlaySound;
            webView.url = url;
            webView.Load();
            // If the previous load had already succeeded, the predicate is checked at once rather
            // than waiting for OnLoadComplete.
            if (loadingDidSucceed)
            {
                CheckAndDisplay();
            }
        }

        public void DismissPopup()
        {
            Dismiss();
        }

        public UniWebView WebView
        {
            get { return webView; }
        }

        public PopupPriorty Priority
        {
            get
            {
                return priority;
            }
            set
            {
                priority = value;
            }
        }

        public bool IsModal
        {
            get { return isModal; }
            set { isModal = value; }
        }

        public string Name
        {
            get { return webView.url; }
        }

        public GameObject GameObject
        {
            get 
            {
                // Unity's overloaded == treats a destroyed component as null, which is the state
                // after OnLoadComplete destroys the web view on a failed load.
                if(webView == null)
                {
                    return null;  
                }
                return webView.gameObject;
            }
        }

        public Transform Transform
        {
            get { return webView.transform; }
        }

        public void Activate()
        {
            // If the current top scene is in scenesToDismiss, dismissAction is told "?closePopup"
            // and the popup dismisses without showing, so none of the subscriptions below are
            // made.
            if (ShouldDismiss(GinCamera.GetTopScene()))
            {
                if (dismissAction != null)
                {
                    dismissAction("?closePopup");
                }
                Dismiss();
                return;
            }

            // A sound coroutine left from an earlier showing is stopped before a new one replaces
            // the reference.
            if (soundEnumerator != null)
            {
                coroutineRunner.stopCoroutine(soundEnumerator);
            }

            if (shouldPlaySound)
            {
                soundEnumerator = PlayOpenSound();
                coroutineRunner.startCoroutine(soundEnumerator);
            }

            webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);

            // These subscriptions are paired with the removals in Deactivate; without that pairing
            // each showing would add another handler.
            coroutineRunner.OnPause += OnApplicationPause;
            coroutineRunner.OnResume += OnApplicationResume;
            
            if (presentAction != null)
            {
                presentAction();
            }
            foreach (var sceneType in scenesToDismiss)
            {
                PeakDirectorExtension.Register(this, sceneType);
            }
        }

        public void Deactivate()
        {
            // A non-null enumerator means the four-second wait in PlayOpenSound is still running;
            // stopping it skips its own volume restore, so the music is set back to 1 here.
            if (soundEnumerator != null)
            {
                coroutineRunner.stopCoroutine(soundEnumerator);
                soundEnumerator = null;
                audioManager.AdjustMusicVolume(1);
            }
            if (shouldPlaySound)
            {
                audioManager.StopSfx("Offer Popup");
                audioManager.PlaySfx("Popup close", true);
            }

            webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
            
            coroutineRunner.OnPause -= OnApplicationPause;
            coroutineRunner.OnResume -= OnApplicationResume;

            popupManager.PopupDismissed(this);
            foreach (var sceneType in scenesToDismiss)
            {
                PeakDirectorExtension.Unregister(this, sceneType);
            }
        }

        public void HandleBackButton()
        {
            if (dismissAction != null)
            {
                dismissAction("?closePopup");
            }
            Dismiss();
        }

        /// <summary>
        /// The predicate is used once: it is cleared before ShowPopup, so later loads do not show
        /// the popup again. Dismiss is sent to the popup manager for this same instance first.
        /// </summary>
        private void CheckAndDisplay()
        {
            if (shouldPresentOnLoad != null && shouldPresentOnLoad())
            {
                Dismiss();
                shouldPresentOnLoad = null;
                popupManager.ShowPopup(this);
            }
        }

        private void Dismiss()
        {
            popupManager.DismissPopup(this);
        }

        private IEnumerator PlayOpenSound()
        {
            audioManager.AdjustMusicVolume(0f);
            audioManager.PlaySfx("Offer Popup", false);
            yield return new WaitForSeconds(4);
            audioManager.AdjustMusicVolume(1f);
            soundEnumerator = null;
        }

        /// <summary>
        /// Events from a web view with another name are ignored. On failure the handlers are
        /// detached and the GameObject destroyed, after which webView compares equal to null.
        /// </summary>
        void OnLoadComplete(UniWebView loadedWebView, bool success, string errorMessage)
        {
            if (loadedWebView.name != webView.name)
            {
                return;
            }

            loadingDidSucceed = success;

            if (success)
            {
                CheckAndDisplay();
            }
            else
            {
                logger.W(string.Format("Something wrong in webview loading:{0}", errorMessage));
                webView.OnLoadComplete -= OnLoadComplete;
                webView.OnLoadBegin -= OnLoadBegin;
                webView.OnWebViewShouldClose -= OnWebViewShouldClose;
                Object.Destroy(webView.gameObject);
            }
        }

        void OnLoadBegin(UniWebView loadingWebView, string loadingUrl)
        {
            if (loadingWebView.name != webView.name)
            {
                return;
            }

            // Any navigation marks the page as not loaded until OnLoadComplete reports success.
            loadingDidSucceed = false;

            // The full URL goes to dismissAction, so a link containing "?buyItem=" passes its
            // whole query to the caller before the popup is dismissed.
            if (loadingUrl.Contains("?buyItem=") || 
                loadingUrl.Contains("?closePopup") || 
                loadingUrl.Contains("?openBuyCoins") || 
                loadingUrl.Contains("?openStore"))
            {
                if (dismissAction != null)
                {
                    dismissAction(loadingUrl);
                }
                Dismiss();
            }
        }

        /// <summary>
        /// Returning true accepts the page's close request after dismissing; requests from other
        /// web views are declined.
        /// </summary>
        bool OnWebViewShouldClose(UniWebView closingWebView)
        {
            if (closingWebView.name != webView.name)
            {
                return false;
            }
            
            Dismiss();
            return true;
        }

        void OnApplicationPause()
        {
            // Only a visible web view is hidden, and didHideForBackground records that, so
            // OnApplicationResume shows again only what was hidden here.
            if (webView != null && webView.isActiveAndEnabled)
            {
                webView.Hide(false, UniWebViewTransitionEdge.None, 0.4f, null);
                didHideForBackground = true;
            }
        }
        
        void OnApplicationResume()
        {
            if (webView != null && didHideForBackground)
            {
                didHideForBackground = false;
                webView.Show(false, UniWebViewTransitionEdge.None, 0.4f, null);
            }
        }
        
        /// <summary>
        /// Loading or showing a scene in scenesToDismiss closes the popup; the other scene
        /// callbacks do nothing.
        /// </summary>
        public void SceneLoading(SceneMeta.Type type)
        {
            DismissIfWrongScene(type);
        }

        public void SceneShown(SceneMeta.Type type)
        {
            DismissIfWrongScene(type);
        }

        public void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration)
        {
        }

        public void SceneUnloading(SceneMeta.Type type)
        {
        }

        public void SceneUnloaded(SceneMeta.Type type)
        {
        }

        void DismissIfWrongScene(SceneMeta.Type type)
        {
            if (ShouldDismiss(type))
            {
                Dismiss();
            }
        }

        bool ShouldDismiss(SceneMeta.Type type)
        {
            foreach (var sceneEnum in scenesToDismiss)
            {
                if (sceneEnum.Equals(type))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
