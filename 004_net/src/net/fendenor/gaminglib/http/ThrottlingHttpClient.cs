/*
 * Wraps another IHttpClient so queued requests go out one at a time with a minimum gap between
 * sends. Send only enqueues; Update, run each frame by the coroutine that Setup starts, counts
 * down the cooldown and, when nothing is in flight, dequeues the next request and forwards it to
 * the inner client. Success, error or timeout clears onGoingRequest, which frees the slot. All
 * times are in milliseconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.gaminglib.http
{
    public class ThrottlingHttpClient : IHttpClient
    {
        [Inject]
        public IHttpClient http { get; set; }

        [Inject]
        public net.fendenor.gaminglib.util.ICoroutineRunner coroutineRunner { get; set; }

        /// <summary>
        /// Holds the caller's callbacks plus wrapped ones that the inner client calls.
        /// </summary>
        private struct RequestWrapper
        {
            public HttpRequest request;
            public SuccessCallback successCallback;
            public ErrorCallback errorCallback;
            public ProgressCallback progressCallback;

            public SuccessCallback customSuccessCallback;
            public ErrorCallback customErrorCallback;
        }

        private Queue<RequestWrapper> requestQueue = new Queue<RequestWrapper>();

        /// <summary>
        /// Minimum gap in milliseconds, counted from each send; the default 1000 allows at most one
        /// send per second.
        /// </summary>
        private float throttleAmount = 1000.0f;
        private float timeout = 15000.0f;

        private float timeoutCounter = 0.0f;
        private float queueCooldown = 0.0f;

        private RequestWrapper onGoingRequest;

        public ThrottlingHttpClient()
        {
        }

        public void Send(HttpRequest request, SuccessCallback successCallback = null, ErrorCallback errorCallback = null, ProgressCallback progressCallback = null)
        {
            var wrapper = new RequestWrapper();
            wrapper.request = request;
            wrapper.successCallback = successCallback;
            wrapper.errorCallback = errorCallback;
            wrapper.progressCallback = progressCallback;

            // Reference equality with the in-flight request drops callbacks that arrive after
            // their request stopped being current.
            wrapper.customSuccessCallback = response => { if (object.ReferenceEquals(onGoingRequest.request, request)) OnSuccessCallback(response); };
            wrapper.customErrorCallback = error => { if (object.ReferenceEquals(onGoingRequest.request, request)) OnErrorCallback(error); };

            Debug.Log("Enqueued request " + request.RequestId);
            requestQueue.Enqueue(wrapper);
        }

        /// <summary>
        /// A null request marks the client as idle.
        /// </summary>
        void ResetOnGoingRequest()
        {
            onGoingRequest.request = null;
        }

        bool IsThereAnOnGoingRequest()
        {
            return onGoingRequest.request != null;
        }

        private void OnSuccessCallback(HttpResponse response)
        {
            timeoutCounter = 0.0f;

            var successCallback = onGoingRequest.successCallback;
            if (successCallback != null) {
                successCallback(response);
            }

            ResetOnGoingRequest();
        }

        private void OnErrorCallback(HttpError error)
        {
            timeoutCounter = 0.0f;

            var errorCallback = onGoingRequest.errorCallback;
            if (errorCallback != null) {
                errorCallback(error);
            }

            ResetOnGoingRequest();
        }

        public void SetTimeout(float timeout)
        {
            this.timeout = timeout;
            // The inner client gets the same timeout.
            this.http.SetTimeout(this.timeout);
        }

        public void SetThrottleAmount(float throttleAmount)
        {
            this.throttleAmount = throttleAmount;
        }

        IEnumerator CallUpdate()
        {
            while (true)
            {
                Update(Time.deltaTime);
                // Yields once per frame, so Update runs every frame for the life of the runner.
                yield return 0;
            }
        }

        void ProcessRequestQueue()
        {
            if (requestQueue.Count > 0)
            {

                RequestWrapper wrapper = requestQueue.Dequeue();
                onGoingRequest = wrapper;
                // The cooldown restarts at each send; at 60 frames per second, about 16.7 ms comes
                // off per frame, so 1000 ms spans about 60 frames.
                queueCooldown = throttleAmount;

                http.Send(wrapper.request, wrapper.customSuccessCallback, wrapper.customErrorCallback, wrapper.progressCallback);
            }
        }

        public void Update(float deltaTime)
        {
            // deltaTime is in seconds, so it is scaled to milliseconds to match the counters.
            queueCooldown -= (deltaTime * 1000.0f);
            // A new send needs both the cooldown to have run out and no request in flight.
            if (queueCooldown <= 0.0f && !IsThereAnOnGoingRequest())
            {
                ProcessRequestQueue();
            }

            if (IsThereAnOnGoingRequest())
            {
                timeoutCounter += (deltaTime * 1000.0f);
                // On timeout, the caller's error callback gets "Request timeout" and the next
                // queued request is sent at once, ignoring the cooldown. A late reply from the
                // timed-out request is ignored.
                if (timeoutCounter >= timeout)
                {
                    timeoutCounter = 0.0f;
                    var errorCallback = onGoingRequest.errorCallback;
                    if (errorCallback != null)
                    {
                        errorCallback(new HttpError(onGoingRequest.request.RequestId, "Request timeout"));
                    }

                    ResetOnGoingRequest();
                    ProcessRequestQueue();
                }
            }

        }

        [PostConstruct]
        public void Setup()
        {
            coroutineRunner.startCoroutine(CallUpdate());
        }
        
    }
}
