/*
 * Obsolete web client contract that creates requests and raises events for their start, error and
 * success.
 */
using System;
using System.Collections.Generic;

namespace Wellezo.Core.Net
{
    [Obsolete("Use WebClientBase instead.")]
    public interface IWebClient : IDisposable
    {
        /// <summary>
        /// Settable hook that receives each WebRequestBase, as its Action type allows.
        /// </summary>
        Action<WebRequestBase> RewriteHook {get; set;}
        event EventHandler<WebRequestEventArgs> OnRequestStarted;
        event EventHandler<WebRequestEventArgs> OnError;
        event EventHandler<WebRequestEventArgs> OnSuccess;
        /// <summary>
        /// HoldCompletion is a settable flag here and also on IWebRequest.
        /// </summary>
        bool HoldCompletion {get;set;}
        /// <summary>
        /// There are two factories: one takes a URL with string parameters, the other a method, a
        /// URL and a raw byte payload.
        /// </summary>
        WebRequestBase CreateRequest(string url, Dictionary<string, string> parameters);
        WebRequestBase CreateRequest(WebMethod method, string url, Byte[] payload);
    }
}
