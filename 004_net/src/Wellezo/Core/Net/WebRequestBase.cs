using System.Collections.Generic;
using System.Threading.Tasks;

namespace Wellezo.Core.Net
{
    /// <summary>
    /// One web call, sent once with its headers and body.
    /// </summary>
    public abstract class WebRequestBase
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string Url { get; set; }

        public WebMethod Method { get; set; }

        public byte[] Bytes { get; set; }

        public Dictionary<string, string> Headers
        {
            get { return headers; }
        }

        public abstract Task<WebResult> Send();
    }
}
