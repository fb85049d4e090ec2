using System.Collections;
using System.Threading;
using net.fendenor.gaminglib.image;
using net.fendenor.gaminglib.logger;
using net.fendenor.gaminglib.util;
using UnityEngine;
using strange.extensions.injector.api;

namespace net.fendenor.gaminglib.http
{
    public class WWWHttpClient : IHttpClient
    {
        /// <summary>
        /// Timeout in milliseconds, the unit Enumerate's timer counts in, so 15000 is fifteen
        /// seconds of summed frame time.
        /// </summary>
        private float timeout = 15000;

        [Inject]
        public ICoroutineRunner coroutineRunner { get; set; }

        [Inject]
        public IPeakLogger logger { get; set; }

        public WWWHttpClient() {}

        /// <summary>
        /// Takes milliseconds. Enumerate reads the field on every check, so a change also affects
        /// requests still running.
        /// </summary>
        public void SetTimeout(float timeout) {
            this.timeout = timeout;
        }

        void IHttpClient.Send(HttpRequest request, SuccessCallback responseCallback, ErrorCallback errorCallback,
            ProgressCallback progressCallback) {
            // Only GET and POST are handled; any other method starts no coroutine and calls no
            // callback.
            switch (request.Method) {
                case RequestMethod.GET:
                    coroutineRunner.startCoroutine(this.Get(request, responseCallback, errorCallback, progressCallback));
                    break;

                case RequestMethod.POST:
                    coroutineRunner.startCoroutine(this.Post(request, responseCallback, errorCallback, progressCallback));
                    break;
            }
        }

        /// <summary>
        /// Not an iterator itself, so the WWW is created, and the request sent, synchronously when
        /// Send calls it; only Enumerate runs frame by frame.
        /// </summary>
        IEnumerator Get(HttpRequest request, SuccessCallback response, ErrorCallback error, ProgressCallback progress) {
            WWW www = null;
            
            if (request.Headers != null) {
                www = new WWW(request.Url, null, request.Headers);
            } else {
                www = new WWW(request.Url);
            }

            return this.Enumerate(www, request, response, error, progress);
        }

        IEnumerator Post(HttpRequest request, SuccessCallback response, ErrorCallback error, ProgressCallback progress) {
            WWW www = null;
            
            // Raw PostData takes precedence: when it is set, form fields and binary parts are
            // ignored.
            if (request.PostData != null) {
                if (request.Headers != null) {
                    www = new WWW(request.Url, request.PostData, request.Headers);
                } else {
                    www = new WWW(request.Url, request.PostData);
                }
            } else {
                WWWForm form = new WWWForm();

                if (request.FormFields != null) {
                    foreach (var pair in request.FormFields) {
                        form.AddField(pair.Key, pair.Value);
                    }
                }

                if (request.FormBinaryDataList != null) {
                    // Drains the linked list from the front, so afterwards the request holds no
                    // binary parts and sending it again would post none.
                    while (request.FormBinaryDataList.Count > 0) {
                        var binaryData = request.FormBinaryDataList.First.Value;
                        form.AddBinaryData(binaryData.fieldname, binaryData.contents, binaryData.filename, binaryData.mimeType);
                        request.FormBinaryDataList.RemoveFirst();
                    }
                }

                if (request.Headers != null) {
                    // this order is important. For multipart form it is important to call form.data first. This way content-type in form.headers will be updated.
                    var body = form.data;
                    // Form-generated headers such as the content type are added only where the
                    // request has no header with that key, so caller headers win; the request's
                    // own Headers dictionary is changed in place.
                    foreach (var pair in form.headers) {
                        if (request.Headers.ContainsKey(pair.Key)) {
                            continue;
                        }
                        request.Headers.Add(pair.Key, pair.Value);
                    }

                    www = new WWW(request.Url, body, request.Headers);
                } else {
                    www = new WWW(request.Url, form);
                }
            }
            
            return this.Enumerate(www, request, response, error, progress);
        }
        
        IEnumerator Enumerate(WWW www, HttpRequest request, SuccessCallback response, ErrorCallback error, ProgressCallback progress) {
            if (request.LogEnabled || request.BriefLogEnabled) {
                this.logger.I(string.Format("Send: [{0}] {1}", request.RequestId, www.url));
            }
            
            float timer = 0f;
            
            // Each pass adds the frame time in milliseconds, e.g. about 16.7 at 60 fps, so the
            // default 15000 is passed after roughly 900 frames.
            while (!www.isDone) {

                timer += Time.deltaTime * 1000;
                
                // Download progress is reported once it is above zero, upload progress before
                // that, and nothing while both are zero.
                if (progress != null) {
                    if (www.progress > 0f) {
                        progress(www.progress);
                    } else if (www.uploadProgress > 0f) {
                        progress(www.uploadProgress);
                    }
                }
                
                if (timer > timeout) {
                    this.DisposeWWWInBackground(www);
                    if (error != null) {
                        var e = new HttpError(request.RequestId, "Request timeout.");
                        error(e);
                    }
                    yield break;
                }

                yield return timer;
            }

            if (www.error != null) {
                var error2 = new HttpError(request.RequestId, www.error);
                if (request.LogEnabled || request.BriefLogEnabled) {
                    this.logger.E(string.Format("Receive: [{0}] {1}", request.RequestId, error2.Text));
                }

                if (error != null) {
                    error(error2);
                }
            } else {
                // Each read of www.texture makes a new texture, so it is read only for the JPEG or
                // PNG bytes that the image repository takes; for other responses none would be
                // destroyed.
                var imageType = ImageUtil.GetImageType(www.bytes);
                var response2 = new HttpResponse(www.url, request.RequestId, www.text, www.bytes,
                    imageType == ImageUtil.ImageType.JPEG || imageType == ImageUtil.ImageType.PNG ? www.texture : null,
                    www.responseHeaders);

                // Full logging prints the body text; brief logging prints only the byte count.
                if (request.LogEnabled) {
                    this.logger.I(string.Format("Receive: [{0}] {1}", request.RequestId, response2.Text));
                } else if (request.BriefLogEnabled) {
                    this.logger.I(string.Format("Receive: [{0}] {1} bytes received.", request.RequestId, www.bytes.Length));
                }

                if (response != null) {
                    response(response2);
                }
            }
            
            www.Dispose();
        }

        /// <summary>
        /// Starts a new thread that logs, disposes the WWW and logs again; the caller does not wait
        /// for it.
        /// </summary>
        private void DisposeWWWInBackground(WWW www)
        {
            new Thread(() => {
                this.logger.I("WWW dispose started in background thread.");
                www.Dispose();
                this.logger.I("WWW dispose finished.");
                return;
            }).Start();
        }
    }
}
