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

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent.");
            }
            m_Operation = new UnityWebRequestAsyncOperation();
            byte[] body = uploadHandler == null ? null : uploadHandler.data;
            string contentType = uploadHandler == null ? null : uploadHandler.contentType;
            Dictionary<string, string> headers = new Dictionary<string, string>(m_Headers, StringComparer.OrdinalIgnoreCase);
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
                }
                m_Result = result;
                m_Operation.Complete();
            });
            return m_Operation;
        }

        public void Dispose()
        {
            // Only the transfer is cancelled and the handlers keep their data, whereas Unity's
            // Dispose by default also disposes the upload and download handlers.
            m_Cancel.Cancel();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal volatile byte[] m_Data;

        public string text
        {
            get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); }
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
