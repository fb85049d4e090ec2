/*
 * Opens one web-view popup at a time for a given URL and reacts to load and message events from
 * it. Opening a new popup dismisses the current one. The load handler and the message handler each
 * unsubscribe after their first call, so per popup only the first load completion and the first
 * message are handled. A "close" message dismisses the popup, and a "move" message opens the "url"
 * argument externally and then dismisses it.
 */
using net.fendenor.gaminglib.logger;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    public class GdprWebViewHelper
    {
		private IWebViewPopup webViewPopup;

		[Inject]
		public WebViewPopups WebViewPopups { get; set; }

		[Inject]
		public IPeakLogger PeakLogger { get; set; }

		[Inject]
        public LoadingWidgetController LoadingWidgetController { get; set; }

        public void OpenGdprPopup (string url) {
			RemoveCurrentPopup();
			webViewPopup = WebViewPopups.CreateNewWebViewPopup();
			webViewPopup.WebView.SetUseWideViewPort(true);
			webViewPopup.WebView.OnLoadComplete += OnLoadComplete;
			webViewPopup.WebView.OnReceivedMessage += OnReceivedMessage;
			// The display condition always returns true.
			webViewPopup.LoadAndConditionalDisplayUrl(url, () => {return true;});
		}
			
		private void RemoveCurrentPopup()
		{
			if (webViewPopup == null)
				return;
			
			webViewPopup.DismissPopup();
			webViewPopup = null;
		}
	        
        private void OnLoadComplete(UniWebView loadedWebView, bool success, string errorMessage)
		{
			webViewPopup.WebView.OnLoadComplete -= OnLoadComplete;
            // Hides the loading widget whether or not the load succeeded.
            LoadingWidgetController.HideLoadingWidget();
		}

		private void OnReceivedMessage(UniWebView webView, UniWebViewMessage message) {
			webViewPopup.WebView.OnReceivedMessage -= OnReceivedMessage;
                
            switch (message.path) {
				case "close":
					RemoveCurrentPopup();
                    break;
				case "move":
					try
					{
						Application.OpenURL(message.args["url"]);
						RemoveCurrentPopup();
					}
					catch(System.Exception e)
					{
						PeakLogger.E("GDPR move failed: "+e.Message);
					}
					break;
            }
		}
    }
}
