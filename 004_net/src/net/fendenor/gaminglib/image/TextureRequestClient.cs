/*
 * Loads images from URLs into RawImage components through the image repository. It keeps one
 * request per URL while that URL is in flight and, on success, applies the texture to every image
 * still waiting on it. Each image maps to the URL it last asked for, and Render consumes those
 * entries and clears the URL's pending request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace net.fendenor.gaminglib.image
{
    public class TextureRequestClient
    {
        private readonly Dictionary<RawImage, string> images = new Dictionary<RawImage, string>();
        private readonly Dictionary<string, ImageRequest> requests = new Dictionary<string, ImageRequest>();

        private readonly Dictionary<RawImage, string> tmpDictionary = new Dictionary<RawImage, string>();

        [Inject]
        public IImageRepository imageRepository { get; set; }

        public TextureRequestClient() {}

        public void Request(RawImage image, string url, bool refresh = false, bool dontDestroy = false, PostProcess post = null) {
            if (image == null || url == null) {
                return;
            }

            // A later call for the same image replaces its URL, so a texture for the earlier URL
            // is no longer applied to it.
            this.images[image] = url;

            // While a URL is pending, the image just joins it, and refresh, dontDestroy and post
            // are ignored.
            if (this.requests.ContainsKey(url)) {
                return;
            }

            // An error only clears the pending entry; waiting images keep their mapping, so the
            // next Request for that URL starts a new load.
            var request = new ImageRequest.Builder(url)
                .RefreshCache(refresh)
                .DontDestroyOnCacheRemove(dontDestroy)
                .PostProcess(post)
                .OnSuccess(delegate(Texture2D texture) { Render(url, texture); })
                .OnError(delegate(string error) { this.requests.Remove(url); })
                .Build();
            
            this.requests[url] = request;
            
            this.imageRepository.RequestImage(request);
        }

        /// <summary>
        /// The load keeps running; this image is simply no longer updated.
        /// </summary>
        public void Cancel(RawImage image)
        {
            this.images.Remove(image);
        }

        public void Render(string url, Texture2D texture)
        {
            // Matches are copied out first so images can be removed without changing the
            // dictionary being enumerated.
            this.tmpDictionary.Clear();
            
            foreach (var item in this.images) {
                if (item.Value.Equals(url)) {
                    this.tmpDictionary[item.Key] = item.Value;
                }
            }

            foreach (var item in this.tmpDictionary) {
                var img = item.Key;
                // Destroyed images are skipped but still dropped from the map.
                if (!img.IsDestroyed() ) {
                    img.texture = texture;
                }
                
                this.images.Remove(img);
            }
            
            this.requests.Remove(url);
        }
    }
}
