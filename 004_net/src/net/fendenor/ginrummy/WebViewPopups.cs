/*
 * Keeps at most one web-view popup per campaign type. Each popup is created through the injection
 * binder, loaded ahead of time and kept hidden. Caching a type first destroys any popup already
 * held for it, so the dictionary and the scene hold no leftover copies. Fetching a cached popup
 * makes its object active again.
 */
using System;
using System.Collections.Generic;
using net.fendenor.ginrummy.campaign;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.ginrummy
{
    public class WebViewPopups
    {
        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        private Dictionary<Campaign.Type, IWebViewPopup> cachedPopups = new Dictionary<Campaign.Type, IWebViewPopup>();

        /// <summary>
        /// Destroys every cached popup's object, then empties the cache. The Clear comes after the
        /// loop because a dictionary cannot be changed while it is being enumerated.
        /// </summary>
        public void Reset()
        {
            foreach (var item in cachedPopups)
            {
                DestroyPopup(item.Value);
            }

            cachedPopups.Clear();
        }

        private void DestroyPopup(IWebViewPopup popup)
        {
            if (popup != null && popup.GameObject != null)
            {
                UnityEngine.Object.Destroy(popup.GameObject);
            }
        }

        public void CachePopup(Campaign.Type campaignType, string url)
        {
            RemoveFromCache(campaignType);

            var popup = injectionBinder.GetInstance<IWebViewPopup>();
            popup.LoadUrl(url);

            if (popup.GameObject != null)
            {
                // Loading starts at once, but the popup stays hidden until GetPopupForType shows
                // it.
                popup.GameObject.SetActive(false);
            }

            cachedPopups[campaignType] = popup;
        }

        public void CachePopup(Campaign.Type campaignType, IWebViewPopup popup)
        {
            RemoveFromCache(campaignType);
            cachedPopups[campaignType] = popup;
        }

        public void RemoveFromCache(Campaign.Type campaignType)
        {
            // The lookup goes through GetPopupForType, so the popup is briefly made active just
            // before it is destroyed.
            IWebViewPopup popup = GetPopupForType(campaignType);

            if (popup != null)
            {
                cachedPopups.Remove(campaignType);
                DestroyPopup(popup);
            }
        }

        public IWebViewPopup GetPopupForType(Campaign.Type campaignType)
        {
            IWebViewPopup popup = null;
            cachedPopups.TryGetValue(campaignType, out popup);

            // Fetching has the side effect of showing the popup; a missing type returns null and
            // touches nothing.
            if (popup != null && popup.GameObject != null)
            {
                popup.GameObject.SetActive(true);
            }

            return popup;
        }

        /// <summary>
        /// Returns a fresh popup that is not put in the cache, so Reset and RemoveFromCache never
        /// destroy it.
        /// </summary>
        public IWebViewPopup CreateNewWebViewPopup()
        {
            return injectionBinder.GetInstance<IWebViewPopup>();
        }
    }
}
