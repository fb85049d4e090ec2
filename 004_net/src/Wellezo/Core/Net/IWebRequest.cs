/*
 * Obsolete contract for a single web request. It exposes the URL, method, headers, body, timeouts
 * and progress, and Send returns a task with the WebResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Wellezo.Core.Net
{
    [Obsolete("Use WebRequestBase instead.")]
    public interface IWebRequest : IDisposable
    {
        event EventHandler<WebRequestEventArgs> OnRequestStarted;
        event EventHandler<WebRequestEventArgs> OnError;
        event EventHandler<WebRequestEventArgs> OnSuccess;
        /// <summary>
        /// Url and Method have setters, so they can be changed after the request is created.
        /// </summary>
        string Url {get; set;}
        WebMethod Method {get; set;}
        Dictionary<string, string> Headers {get;}
        /// <summary>
        /// Each float property has a TimeSpan twin with the same meaning; the float forms are
        /// obsolete.
        /// </summary>
        [Obsolete("Replaced by AgeTimeSpan")]
        float Age {get;}
        TimeSpan AgeTimeSpan {get;}
        [Obsolete("Replaced by TimeoutTimeSpan")]
        float Timeout {get; set;}
        /// <summary>
        /// There are two timeouts: TimeoutTimeSpan for the whole request and
        /// ProgressTimeoutTimeSpan for the span its name refers to.
        /// </summary>
        TimeSpan TimeoutTimeSpan {get; set;}
        [Obsolete("Replaced by ProgressTimeoutTimeSpan")]
        float ProgressTimeout {get; set;}
        TimeSpan ProgressTimeoutTimeSpan {get; set;}
        /// <summary>
        /// Bytes and Text are both settable views of the body.
        /// </summary>
        Byte[] Bytes {get; set;}
        string Text {get; set;}
        bool HoldCompletion {get; set;}
        Task<WebResult> Send();
        /// <summary>
        /// HasSent lets callers check whether Send has run before calling it again.
        /// </summary>
        bool HasSent();
        /// <summary>
        /// Progress and UploadProgress are floats that report download and upload separately.
        /// </summary>
        float Progress {get;}
        float UploadProgress {get;}
    }
}
