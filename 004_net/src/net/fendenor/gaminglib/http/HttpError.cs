/*
 * Carries a failed request's id, message text and optional status code, and decides whether the
 * failure was a bad request. A code of 0, as left by the two-argument constructor, makes
 * IsBadRequest fall back to searching the text.
 */
using System;

namespace net.fendenor.gaminglib.http {
    public class HttpError
    {
        private const string BAD_REQUEST_CODE = "bad request";
        private String requestId;
        private int code;
        private String text;

        public HttpError(String requestId, String text){
            this.requestId = requestId;
            this.text = text;
        }

        public HttpError(String requestId, String text, int code)
        {
            this.requestId = requestId;
            this.text = text;
            this.code = code;
        }

        public String RequestId
        {
            get { return requestId; }
        }

        public String Text
        {
            get { return text; }
        }

        public bool IsBadRequest()
        {
            // With code 0 the text decides: "400 Bad Request" gives true and empty text gives
            // false; any other code is true only when it is 400.
            if (code == 0)
            {
                if (string.IsNullOrEmpty(text))
                {
                    return false;
                }

                return text.ToLower().Contains(BAD_REQUEST_CODE);
            }
            else
            {
                return code == 400;
            }
        }
    }
}
