/*
 * Read-only view of an HTTP response: body as text or bytes, status code and headers.
 */
using System;
using System.Collections.Generic;

namespace Wellezo.Core.Net
{
    public interface IWebResponse
    {
        string Text {get;}
        Byte[] Bytes {get;}
        int Status {get;}
        Dictionary<string, string> Headers {get;}
        /// <summary>
        /// Looks up one header by name, beside the full Headers dictionary.
        /// </summary>
        string GetHeader(string headerName);
    }
}
