/*
 * Resolves an image URI to a Texture2D, trying a memory cache, then a disk cache, then an HTTP
 * download, and reports the outcome through the request's callbacks. RequestImage starts
 * ImageEnumerator as a coroutine, which queues ImageLookup on the thread pool and polls IsDone
 * each frame. ImageLookup fills the shared ImageRequest with a cached texture or cached bytes,
 * then marks it done. Back in the coroutine, disk bytes become a texture that is memory-cached,
 * and a missing texture or a refresh request triggers a GET. ProcessHttpResponse checks,
 * post-processes and reports the download, and a pool thread stores it in both caches; all cache
 * access goes through one lock.
 */
using System;
using System.Collections;
using System.Threading;
using net.fendenor.gaminglib.caching;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using net.fendenor.gaminglib.http;
using UnityEngine;

namespace net.fendenor.gaminglib.image
{
    /// <summary>
    ///     Image data repository. Keeps track of all downloaded images.
    ///     First try to get the image from memory cache, then from disk cache,
    ///     if it is not found or a cache refresh is requested, tries to download the image.
    /// </summary>
    public class ImageRepository : IImageRepository
    {
        [Inject]
        public IMemoryCache<Texture2DWrapper> MemoryCache { get; set; }

        [Inject]
        public IDiskCache DiskCache { get; set; }

        [Inject]
        public IHttpClient HttpClient { get; set; }

        [Inject]
        public ICoroutineRunner CoroutineRunner { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        /// <summary>
        /// Guards every memory and disk cache call here; Monitor locks are reentrant, so
        /// HandleHttpData can call PutToMemoryCache while already holding it.
        /// </summary>
        private readonly object _locker = new object();

        public ImageRepository() { }

        public void RequestImage(ImageRequest imageRequest)
        {
            CoroutineRunner.startCoroutine(this.ImageEnumerator(imageRequest));
        }

        public IEnumerator ImageEnumerator(ImageRequest imageRequest) {
            ThreadPool.QueueUserWorkItem(this.ImageLookup, imageRequest);
            // Polled once per frame; the pool thread sets IsDone only after it has written Texture
            // or Bytes.
            while (!imageRequest.IsDone) {
                yield return true;
            }
                        
            // if image is found in disk cache but not in memory cache
            if (imageRequest.Texture == null && imageRequest.Bytes != null) {
                var tempTexture = new Texture2D(2, 2, TextureFormat.RGB24, false);
                imageRequest.Texture = tempTexture;
                tempTexture.LoadImage(imageRequest.Bytes);
                imageRequest.Texture.name = imageRequest.Uri;
                this.PutToMemoryCache(imageRequest);
            }

            // A cached texture is reported right away, so with RefreshCache set, Success can fire
            // twice: once with the cached image and again after the download.
            if (imageRequest.Texture != null && imageRequest.Success != null) {
                imageRequest.Success(imageRequest.Texture);
            }

            // if force cache refresh is true, image should be downloaded again
            if (imageRequest.Texture == null || imageRequest.RefreshCache) {     
                if (imageRequest.LogEnabled) {
                    this.logger.I("Image will be fetched via http.");
                }
                
                var builder = new HttpRequest.Builder(imageRequest.Uri, RequestMethod.GET);
                if (imageRequest.LogEnabled) {
                    builder.EnableBriefLog();
                }                
                var request = builder.Build();
                
                // No progress callback is passed; both outcomes return through the
                // ProcessHttpResponse overloads.
                HttpClient.Send(request, delegate (HttpResponse response) {
                        this.ProcessHttpResponse(imageRequest, response);
                    },
                    delegate (HttpError error) {
                        this.ProcessHttpResponse(imageRequest, error);
                    });
            }
        }

        public void ProcessHttpResponse(ImageRequest imageRequest, HttpResponse response)
        {

            // Only JPEG and PNG bodies, judged by their first bytes, are accepted; a GIF or
            // anything else goes to Error and nothing is cached.
            if (!IsSupportedImageFormat(response.Bytes)) {
                if (imageRequest.Error != null) {
                    imageRequest.Error("Wrong image format");
                }
                return;
            }
            
            // PostProcess receives the texture WWWHttpClient created. Its return value is what
            // gets named, encoded, cached and reported.
            imageRequest.Texture = imageRequest.PostProcess != null 
                ? imageRequest.PostProcess(response.Texture) 
                : response.Texture;
            
            imageRequest.Texture.name = imageRequest.Uri;
            // The bytes written to disk are a PNG re-encoding of the possibly post-processed
            // texture, whatever format was downloaded.
            imageRequest.Bytes = imageRequest.Texture.EncodeToPNG();

            // put downloaded image to the cache (both memory and disk)
            ThreadPool.QueueUserWorkItem(this.HandleHttpData, imageRequest);

            // Success runs without waiting for the queued cache write, so the image may not be in
            // either cache yet when the callback runs.
            if (imageRequest.Success != null) {
                imageRequest.Success(imageRequest.Texture);
            }
        }

        /// <summary>
        /// Forwards only the error text; a null error reaches no callback.
        /// </summary>
        public void ProcessHttpResponse(ImageRequest imageRequest, HttpError error)
        {
            if (error != null && imageRequest.Error != null) {
                imageRequest.Error(error.Text);
            }
        }

        /// <summary>
        /// Removes the URI from both caches within a single hold of the lock.
        /// </summary>
        public void RemoveImage(string uri)
        {
            lock (_locker) {
                this.MemoryCache.Remove(uri);
                this.DiskCache.Remove(uri);
            }
        }

        private void ImageLookup(object state)
        {
            var imageRequest = state as ImageRequest;
            if (imageRequest == null) {
                return;
            }
            
            var foundInMemoryCache = LookupImageInMemoryCache(imageRequest);
            // The disk cache is read only on a memory miss, so this lookup sets either Texture or
            // Bytes, never both.
            if (!foundInMemoryCache) {
                this.LookupImageInDiskCache(imageRequest);
            }

            imageRequest.Complete();
        }

        private bool LookupImageInMemoryCache(ImageRequest request)
        {
            lock (_locker) {
                var memoryItem = this.MemoryCache.Get(request.Uri);
                if (memoryItem != null) {
                    request.Texture = memoryItem.Texture;
                    if (request.LogEnabled) {
                        this.logger.I("Image found in memory cache.");
                    }
                    return true;
                }
                return false;
            }
        }

        private void LookupImageInDiskCache(ImageRequest request)
        {
            lock (_locker) {
                var diskItem = this.DiskCache.Get(request.Uri);
                // Missing data and data that is not JPEG or PNG both leave Bytes null, which makes
                // the coroutine download the image.
                if (!IsSupportedImageFormat(diskItem)) {
                    return;
                }
                
                request.Bytes = diskItem;
                if (request.LogEnabled) {
                    this.logger.I("Image found in disk cache.");
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread after a download: writes the PNG bytes to disk, then wraps the
        /// texture for the memory cache.
        /// </summary>
        private void HandleHttpData(object state)
        {
            lock (_locker) {
                var request = state as ImageRequest;
                
                this.DiskCache.Put(request.Uri, request.Bytes);
                this.PutToMemoryCache(request);
            }
        }

        private void PutToMemoryCache(ImageRequest request)
        {
            lock (_locker) {
                this.MemoryCache.Put(request.Uri, new Texture2DWrapper(request.Texture, request.DontDestroyOnCacheRemove));
            }
        }

        private static bool IsSupportedImageFormat(byte[] bytes)
        {
            var imageType = ImageUtil.GetImageType(bytes);
            return imageType == ImageUtil.ImageType.JPEG || imageType == ImageUtil.ImageType.PNG;
        }
    }

    /// <summary>
    /// Shared state of one image load. The pool-thread lookup and the download handler write it and
    /// the coroutine reads it; callbacks and options are fixed by the Builder.
    /// </summary>
    public class ImageRequest
    {
        public string Uri { get; private set; }

        public bool IsDone { get; private set; }

        public SuccessCallback Success { get; private set; }

        public ErrorCallback Error { get; private set; }

        /// <summary>
        /// Set from the memory cache, from decoded disk bytes, or from the download.
        /// </summary>
        public Texture2D Texture { get; set; }

        /// <summary>
        /// Holds raw JPEG or PNG data from disk before decoding, or the PNG encoding after a
        /// download.
        /// </summary>
        public byte[] Bytes { get; set; }

        public bool LogEnabled { get; private set; }

        public PostProcess PostProcess { get; private set; }

        public bool RefreshCache { get; private set; }
        
        public bool DontDestroyOnCacheRemove { get; private set; }

        public void Complete()
        {
            IsDone = true;
        }

        #region Builder

        /// <summary>
        /// Fluent builder whose defaults are no logging, no refresh and a texture destroyed on
        /// cache removal; a later call for the same option overrides an earlier one.
        /// </summary>
        public class Builder
        {
            private readonly ImageRequest request;

            public Builder(string uri)
            {
                this.request = new ImageRequest {
                    Uri = uri,
                    IsDone = false,
                    RefreshCache = false,
                    DontDestroyOnCacheRemove = false
                };
            }

            public Builder EnableLog()
            {
                this.request.LogEnabled = true;
                return this;
            }

            public Builder OnSuccess(SuccessCallback success)
            {
                this.request.Success = success;
                return this;
            }

            public Builder OnError(ErrorCallback error)
            {
                this.request.Error = error;
                return this;
            }

            public Builder PostProcess(PostProcess postProcess)
            {
                this.request.PostProcess = postProcess;
                return this;
            }

            public Builder RefreshCache(bool refresh = true)
            {
                this.request.RefreshCache = refresh;
                return this;
            }

            public Builder DontDestroyOnCacheRemove(bool dontDestroy = true)
            {
                this.request.DontDestroyOnCacheRemove = dontDestroy;
                return this;
            }

            /// <summary>
            /// Returns the same instance each time, so two Build calls on one builder give one
            /// shared request.
            /// </summary>
            public ImageRequest Build()
            {
                return this.request;
            }
        }

        #endregion
    }
}
