// Stand-in for the Unity engine's UnityWebRequest with its upload and download handlers: real
// HTTP through StandInHttp (address setting GINRUMMY_WEB_ADDRESS). SendWebRequest returns an
// operation that a coroutine can yield on; it completes in a later frame.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation m_Operation;
        private volatile StandInHttpResult m_Result;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url) : this(url, kHttpVerbGET)
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            byte[] data = string.IsNullOrEmpty(postData) ? null : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
            UploadHandlerRaw upload = new UploadHandlerRaw(data);
            upload.contentType = "application/x-www-form-urlencoded";
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), upload);
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone
        {
            get { return m_Result != null; }
        }

        public long responseCode
        {
            get { return m_Result == null ? 0 : m_Result.Code; }
        }

        public bool isNetworkError
        {
            get { return m_Result != null && m_Result.NetworkError; }
        }

        public string error
        {
            get { return m_Result == null ? null : m_Result.Error; }
        }

        public float uploadProgress
        {
            get { return isDone ? 1f : (m_Operation == null ? -1f : 0f); }
        }

        public float downloadProgress
        {
            get { return isDone ? 1f : (m_Operation == null ? -1f : 0f); }
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        public Dictionary<string, string> GetResponseHeaders()
        {
            return m_Result == null ? null : new Dictionary<string, string>(m_Result.Headers);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent.");
            }
            m_Operation = new UnityWebRequestAsyncOperation(this);
            byte[] body = uploadHandler == null ? null : uploadHandler.data;
            string contentType = uploadHandler == null ? null : uploadHandler.contentType;
            Dictionary<string, string> headers = new Dictionary<string, string>(m_Headers, StringComparer.OrdinalIgnoreCase);
            string headerType;
            if (headers.TryGetValue("Content-Type", out headerType))
            {
                contentType = headerType;
                headers.Remove("Content-Type");
            }
            if (body == null && method == kHttpVerbPOST)
            {
                body = new byte[0];
            }
            StandInHttp.Send(method ?? kHttpVerbGET, url, body, contentType, headers, timeout, m_Cancel.Token).ContinueWith(task =>
            {
                StandInHttpResult result = task.Result;
                if (downloadHandler != null)
                {
                    downloadHandler.m_Data = result.Body;
                    downloadHandler.m_IsDone = true;
                }
                m_Result = result;
                m_Operation.Complete();
            });
            return m_Operation;
        }

        public AsyncOperation Send()
        {
            return SendWebRequest();
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
    }

    public class DownloadHandler : IDisposable
    {
        internal volatile byte[] m_Data;
        internal volatile bool m_IsDone;

        public byte[] data
        {
            get { return m_Data; }
        }

        public string text
        {
            get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); }
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data
        {
            get { return m_Data; }
        }

        public string contentType { get; set; }

        public float progress
        {
            get { return 0f; }
        }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }
}
