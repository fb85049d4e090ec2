/*
 * Disposable service client that sends JSON or string requests, holds a session and auth state,
 * and signals when it is ready. Results come back wrapped in ServiceClientResult inside a task.
 */
using Wellezo.Dravalin.Services.Common;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Wellezo.Core.Net;

namespace Wellezo.Dravalin.Services.Common
{
    public interface IServiceClient : IDisposable
    {
        /// <summary>
        /// SessionIsSet is obsolete; subscribe to Ready, or await WaitForReady.
        /// </summary>
        [Obsolete( "Use Ready event instead" )]
        event EventHandler SessionIsSet;
        event EventHandler Ready;

        /// <summary>
        /// Two separate auth flags are exposed: one for user auth, one for internal auth.
        /// </summary>
        bool HasUserAuth { get; }
        bool HasInternalAuth { get; }

        ServiceSession Session { get; }

        /// <summary>
        /// The RequestJson overloads send no parameters, a parameter dictionary, or a parameter
        /// dictionary with a session that overrides Session for that call.
        /// </summary>
        Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method);
        Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams);
        /// <summary>
        /// This variant takes the request body as a ready-made string.
        /// </summary>
        Task<ServiceClientResult<Dictionary<string, object>>> RequestJsonWithString(string uri, WebMethod method, string request);
        Task<ServiceClientResult<Dictionary<string, object>>> RequestJson(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession);

        /// <summary>
        /// RequestString mirrors the RequestJson overloads but returns the body as a string instead
        /// of a parsed dictionary.
        /// </summary>
        Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams);
        Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method);
        Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, string request);
        Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, Dictionary<string, object> requestParams, ServiceSession overrideSession);

        /// <summary>
        /// WaitForReady is the task form of the Ready event.
        /// </summary>
        Task WaitForReady();

        /// <summary>
        /// SetInternalAuth comes with and without an appSecret argument.
        /// </summary>
        void SetInternalAuth();
        void SetInternalAuth(string appSecret);

        /// <summary>
        /// SetSession replaces the Session used by requests that pass no override.
        /// </summary>
        void SetSession(ServiceSession session);

        /// <summary>
        /// Extra headers are given as a string-to-string dictionary.
        /// </summary>
        void SetAdditionnalHeaders(Dictionary<string,string> headers);
    }
}
