/*
 * Holds the result of a completed request: URL, request id, text, raw bytes, an optional texture
 * and headers, all exposed through read-only getters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.gaminglib.http
{
    public class HttpResponse
    {
        String url;
        String requestId;
        String text;
        byte[] bytes;
        Texture2D texture;
        Dictionary<String, String> headers;

        public HttpResponse(String url, String requestId, String text, byte[] bytes, Texture2D texture, Dictionary<String, String> headers)
        {
            this.url = url;
            this.requestId = requestId;
            this.text = text;
            this.bytes = bytes;
            this.headers = headers;
            this.texture = texture;

            // When a texture is present its name is set to the request URL.
            if (this.texture != null)
            {
                this.texture.name = this.url;
            }
        }

        public String Url
        {
            get { return url; }
        }

        public String RequestId
        {
            get { return requestId; }
        }

        public String Text
        {
            get { return text; }
        }

        public byte[] Bytes
        {
            get { return bytes; }
        }

        public Texture2D Texture
        {
            get { return texture; }
        }

        public Dictionary<String, String> Headers
        {
            get { return headers; }
        }
    }
}
