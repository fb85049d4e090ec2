// Stand-in for the Unity engine's WWW and WWWForm: a request starts when the WWW is made and
// completes in the background through StandInHttp; a coroutine that yields the WWW (or polls
// isDone) resumes once it is done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile StandInHttpResult m_Result;
        private Texture2D m_Texture;

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            string contentType = postData == null ? null : "application/x-www-form-urlencoded";
            Dictionary<string, string> requestHeaders = headers == null ? null : new Dictionary<string, string>(headers);
            StandInHttp.Send(postData == null ? "GET" : "POST", url, postData, contentType, requestHeaders, 0, m_Cancel.Token)
                .ContinueWith(task => m_Result = task.Result);
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return m_Result != null; }
        }

        /// <summary>
        /// Unity reports partial progress while a download runs; here both progress values jump
        /// from 0 to 1 when the background request completes, with nothing in between.
        /// </summary>
        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }

        public float uploadProgress
        {
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return m_Result == null ? null : m_Result.Error; }
        }

        public byte[] bytes
        {
            get { return m_Result == null ? new byte[0] : m_Result.Body; }
        }

        public string text
        {
            get { return m_Result == null ? string.Empty : Encoding.UTF8.GetString(m_Result.Body); }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { return m_Result == null ? new Dictionary<string, string>() : new Dictionary<string, string>(m_Result.Headers); }
        }

        // The response as an image: its size when it is a PNG or JPEG, else a blank 8x8 texture.
        public Texture2D texture
        {
            get
            {
                if ((object)m_Texture == null)
                {
                    m_Texture = new Texture2D(8, 8);
                    m_Texture.LoadImage(bytes);
                }
                return m_Texture;
            }
        }

        public void Dispose()
        {
            m_Cancel.Cancel();
        }
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        private readonly List<BinaryField> m_Files = new List<BinaryField>();
        private readonly string m_Boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");

        private sealed class BinaryField
        {
            public string Name;
            public byte[] Contents;
            public string FileName;
            public string MimeType;
        }

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Files.Add(new BinaryField { Name = fieldName, Contents = contents ?? new byte[0], FileName = fileName, MimeType = mimeType });
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = m_Files.Count > 0 ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                if (m_Files.Count == 0)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (KeyValuePair<string, string> item in m_Fields)
                    {
                        if (builder.Length > 0)
                        {
                            builder.Append('&');
                        }
                        builder.Append(Uri.EscapeDataString(item.Key)).Append('=').Append(Uri.EscapeDataString(item.Value));
                    }
                    return Encoding.UTF8.GetBytes(builder.ToString());
                }
                MemoryStream stream = new MemoryStream();
                foreach (KeyValuePair<string, string> item in m_Fields)
                {
                    WriteText(stream, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + item.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + item.Value + "\r\n");
                }
                foreach (BinaryField file in m_Files)
                {
                    WriteText(stream, "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Name + "\"; filename=\"" + (file.FileName ?? file.Name + ".dat") + "\"\r\nContent-Type: " + (file.MimeType ?? "application/octet-stream") + "\r\n\r\n");
                    stream.Write(file.Contents, 0, file.Contents.Length);
                    WriteText(stream, "\r\n");
                }
                WriteText(stream, "--" + m_Boundary + "--\r\n");
                return stream.ToArray();
            }
        }

        private static void WriteText(MemoryStream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
