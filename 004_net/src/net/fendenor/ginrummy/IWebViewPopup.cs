/*
 * Declares a popup around a UniWebView that loads URLs, can display conditionally on load, and can
 * be dismissed.
 */
using System;
using UnityEngine;

namespace net.fendenor.ginrummy
{

    public interface IWebViewPopup
    {
        void LoadUrl(string url);
        /// <summary>
        /// The ShouldPresentOnLoad predicate decides display; the dismiss action receives a string,
        /// and both actions default to null while sound defaults on.
        /// </summary>
        void LoadAndConditionalDisplayUrl(string url, ShouldPresentOnLoad shouldPresentOnLoad, Action<string> dismissAction = null, Action presentAction = null, bool shouldPlaySound=true);
        void DismissPopup();
        GameObject GameObject { get; }
        UniWebView WebView { get; }
    }

}
