/*
 * Sends web requests through UnityWebRequest. Send starts the request at once and subscribes a
 * watcher to a fresh dispatcher heartbeat. Each frame the watcher checks isDone, and once the
 * request is done it unsubscribes, disposes the heartbeat, completes the task with a WebResult and
 * disposes the request. Failures come back as a WebResult carrying an error, not as a faulted
 * task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.Networking;
using Wellezo.Core.Net;
using Wellezo.Core.Util;

namespace Wellezo.Core.UnityUtil
{
    /// <summary>
    /// Web requests through the engine's UnityWebRequest. A request is watched on the main
    /// thread, once a frame, and its task completes there. Requests time out after 30 seconds.
    /// </summary>
    public class UnityWebClient : WebClientBase
    {
        private readonly IThreadDispatcher dispatcher;

        public UnityWebClient(NetSettings settings, IThreadDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public override WebRequestBase CreateRequest(WebMethod method, string url, byte[] payload)
        {
            return new UnityWebClientRequest(dispatcher) { Method = method, Url = url, Bytes = payload };
        }

        private class UnityWebClientRequest : WebRequestBase
        {
            private const int TimeoutSeconds = 30;

            private readonly IThreadDispatcher dispatcher;

            public UnityWebClientRequest(IThreadDispatcher dispatcher)
            {
                this.dispatcher = dispatcher;
            }

            public override Task<WebResult> Send()
            {
                var completion = new TaskCompletionSource<WebResult>();
                // The WebMethod member's name in upper case is the HTTP verb. A null payload gets
                // no upload handler, so no body is sent.
                var request = new UnityWebRequest(Url, Method.ToString().ToUpperInvariant(), new DownloadHandlerBuffer(),
                    Bytes == null ? null : new UploadHandlerRaw(Bytes));
                request.timeout = TimeoutSeconds;
                foreach (KeyValuePair<string, string> header in Headers)
                {
                    request.SetRequestHeader(header.Key, header.Value);
                }
                request.SendWebRequest();

                IHeartBeat heartBeat = dispatcher.GenerateHeartBeat();
                // Declared as null first so that the lambda can refer to itself when it
                // unsubscribes.
                Action watch = null;
                watch = () =>
                {
                    if (!request.isDone)
                    {
                        return;
                    }
                    // The watcher is detached before the result is set, because continuations may
                    // run inline inside SetResult. The request is disposed only after ToResult has
                    // read the code, body and error from it.
                    heartBeat.HeartBeat -= watch;
                    heartBeat.Dispose();
                    completion.SetResult(ToResult(request));
                    request.Dispose();
                };
                heartBeat.HeartBeat += watch;
                return completion.Task;
            }

            private static WebResult ToResult(UnityWebRequest request)
            {
                // responseCode is a long, and it is 0 when no response arrived. A network error is
                // checked first and carries request.error as its text. Next, any status outside
                // 200–299, such as 404, gives Status with the body. Anything else gives None.
                int status = (int) request.responseCode;
                string text = request.downloadHandler == null ? null : request.downloadHandler.text;
                if (request.isNetworkError)
                {
                    return new WebResult(WebError.NetworkingError, status, request.error);
                }
                if (status < 200 || status >= 300)
                {
                    return new WebResult(WebError.Status, status, text);
                }
                return new WebResult(WebError.None, status, text);
            }
        }
    }
}
