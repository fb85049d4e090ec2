/*
 * Turns one abstract transport method, the RequestString overload that takes a JSON text and an
 * override session, into a family of helper overloads. Dictionary parameters are serialized to
 * JSON on the way out, and ToJson parses string answers into dictionaries on the way back.
 * Readiness depends on the subclass calling RaiseReady after a session is set. WaitForReady either
 * completes at once when user auth already exists, or waits for the next Ready event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// Calls the services with JSON bodies. Subclasses send one request; this base turns
    /// parameters into JSON and JSON answers into dictionaries.
    /// </summary>
    public abstract class ServiceClientBase : IServiceClient
    {
        /// <summary>
        /// RaiseReady still raises this event, just before Ready, so older subscribers keep getting
        /// notified.
        /// </summary>
        [Obsolete("Use Ready event instead")]
        public event EventHandler SessionIsSet;

        /// <summary>
        /// Raised when a session has been set, so user calls can be made.
        /// </summary>
        public event EventHandler Ready;

        public abstract bool HasUserAuth { get; }

        public abstract bool HasInternalAuth { get; }

        public abstract ServiceSession Session { get; }

        public abstract void SetSession(ServiceSession session);

        public abstract void SetInternalAuth(string appSecret);

        public abstract void SetAdditionnalHeaders(Dictionary<string, string> headers);

        /// <summary>
        /// Sends request (a JSON text, or null for no body) to uri, relative to the service address.
        /// </summary>
        public abstract Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, string request, ServiceSession overrideSession);

        public abstract void Dispose();

        public void SetInternalAuth()
        {
            SetInternalAuth(null);
        }

        public Task WaitForReady()
        {
            // When user auth already exists, the returned task is already complete and no handler
            // is attached.
            if (HasUserAuth)
            {
                return Task.FromResult(true);
            }
            var ready = new TaskCompletionSource<bool>();
            // The handler is first assigned null so the lambda can refer to itself and remove
            // itself, which makes it a one-shot subscription.
            EventHandler onReady = null;
            onReady = (sender, e) =>
            {
                Ready -= onReady;
                // TrySetResult does not throw if the task has already completed. Because the
                // handler removes itself first, a second Ready does not reach it anyway.
                ready.TrySetResult(true);
            };
            Ready += onReady;
            return ready.Task;
        }

        protected void RaiseReady()
        {
            // Raising an event that has no subscribers would throw a NullReferenceException, so
            // each event is checked for null first.
            if (SessionIsSet != null)
            {
                SessionIsSet(this, EventArgs.Empty);
            }
            if (Ready != null)
            {
                Ready(this, EventArgs.Empty);
            }
        }

        public Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method)
        {
            // Without the (string) cast, a bare null would be ambiguous between the string
            // overload and the Dictionary overload of the four-argument RequestString.
            return RequestString(uri, method, (string) null, null);
        }

        public Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, string request)
        {
            return RequestString(uri, method, request, null);
        }

        public Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams)
        {
            return RequestString(uri, method, requestParams, null);
        }

        public Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession)
        {
            // A null dictionary sends no body instead of the JSON text "null". For example, { "a":
            // 1 } becomes {"a":1}.
            return RequestString(uri, method, requestParams == null ? null : JsonConvert.SerializeObject(requestParams), overrideSession);
        }

        public Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method)
        {
            return ToJson(RequestString(uri, method));
        }

        public Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams)
        {
            return ToJson(RequestString(uri, method, requestParams));
        }

        public Task<ServiceClientResult<Dictionary<string, object>>> RequestJsonWithString(string uri, WebMethod method, string request)
        {
            return ToJson(RequestString(uri, method, request));
        }

        public Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession)
        {
            return ToJson(RequestString(uri, method, requestParams, overrideSession));
        }

        /// <summary>
        /// A failed request keeps its error; an answer that is not a JSON object fails with
        /// "CouldNotDeserializeResponse".
        /// </summary>
        private static Task<ServiceClientResult<Dictionary<string, object>>> ToJson(Task<ServiceClientResult<string>> request)
        {
            // The lambda receives the finished request task and maps its string result to a
            // dictionary result. The call returns at once with a task for that mapping.
            return request.Callback(task =>
            {
                ServiceClientResult<string> result = task.Result;
                if (!result.IsSuccessful)
                {
                    // A failed request keeps its ErrorInfo unchanged, and no parse is attempted.
                    return new ServiceClientResult<Dictionary<string, object>>(result.ErrorInfo);
                }
                try
                {
                    // A null body is treated as "{}", so a successful empty answer gives an empty
                    // dictionary. An answer such as "[1]" throws a JsonException and falls into
                    // the catch below.
                    return new ServiceClientResult<Dictionary<string, object>>(
                        JsonConvert.DeserializeObject<Dictionary<string, object>>(result.Value ?? "{}"));
                }
                catch (JsonException e)
                {
                    // The exception message is kept as the error detail, next to the transport
                    // error code.
                    return new ServiceClientResult<Dictionary<string, object>>(
                        new ErrorInfo(TransportError.CouldNotDeserializeResponse.ToString(), e.Message));
                }
            });
        }
    }
}
