/*
 * Describes an outgoing HTTP request and assembles it through a fluent nested Builder. The Builder
 * fills one private HttpRequest field by field, and Build finishes it by composing the query
 * string into Url, assigning a short request id when none was given and giving POST requests at
 * least one form field. PeakBuilder adds device and build parameters before handing over to the
 * base Build. Outside code reads the finished request through getters only.
 */
using System.Collections.Generic;
using System.Text;
using System;
using net.fendenor.gaminglib.build;

namespace net.fendenor.gaminglib.http {

    public class HttpRequest{

        /// <summary>
        /// One part of a multipart form body: the field name, its bytes, and an optional file name
        /// and MIME type.
        /// </summary>
        public struct FormBinaryData
        {
            public string fieldname;
            public byte[] contents;
            public string filename;
            public string mimeType;
        }

        private String url;
        private String requestId;
        private RequestMethod method;
        private byte[] postdata;
        private Dictionary<string, string> headers;
        private Dictionary<string, string> parameters;
        private Dictionary<string, string> formFields;
        /// <summary>
        /// A linked list keeps parts in the order they were added.
        /// </summary>
        private LinkedList<FormBinaryData> formBinaryDataList;

        private bool logEnabled;
        private bool briefLogEnabled;

        /// <summary>
        /// Instances are only made by Builder.
        /// </summary>
        private HttpRequest(){
        }

        public String Url {
            get { return url; }
            private set { url = value; }
        }

        public String RequestId {
            get { return requestId; }
            private set { requestId = value; }
        }

        public RequestMethod Method {
            get { return method; }
        }

        public byte[] PostData {
            get { return postdata; }
        }

        public Dictionary<String, String> Headers {
            get { return headers; }
        }

        public Dictionary<String, String> Parameters {
            get { return parameters; }
        }

        public Dictionary<String, String> FormFields {
            get { return formFields; }
        }

        public LinkedList<FormBinaryData> FormBinaryDataList {
            get { return formBinaryDataList; }
        }

        public bool LogEnabled {
            get { return logEnabled; }
        }

        public bool BriefLogEnabled {
            get { return briefLogEnabled; }
        }

        public class Builder
        {
            /// <summary>
            /// The one instance being filled; Build returns this same object, not a copy.
            /// </summary>
            private HttpRequest request;

            public Builder(String url, RequestMethod method) {
                request = new HttpRequest();
                request.url = url;
                request.method = method;
            }

            public HttpRequest.Builder EnableLog() {
                request.logEnabled = true;
                return this;
            }

            public HttpRequest.Builder EnableBriefLog() {
                request.briefLogEnabled = true;
                return this;
            }

            public HttpRequest.Builder RequestId(string id) {
                request.requestId = id;
                return this;
            }

            public HttpRequest.Builder AddHeader(String key, String value) {
                // Collections are created on first use, so their getters return null when nothing
                // was added.
                if (request.headers == null) {
                    request.headers = new Dictionary<string, string>();
                }

                // Dictionary.Add throws on a duplicate key, so adding the same header twice fails.
                request.headers.Add(key, value);
                return this;
            }

            public HttpRequest.Builder AddParameter(String key, String value) {
                if (request.parameters == null) {
                    request.parameters = new Dictionary<string, string>();
                }

                request.parameters.Add(key, value);
                return this;
            }

            /// <summary>
            /// Leaves an existing value in place, so a value the caller set wins over a default.
            /// </summary>
            protected void AddParameterIfMissing(String key, String value) {

                if (request.parameters == null) {
                    request.parameters = new Dictionary<string, string>();
                }

                if (request.parameters.ContainsKey(key))
                {
                    return;
                }

                request.parameters.Add(key, value);
            }

            public HttpRequest.Builder AddPostData(byte[] data) {
                // Replaces any earlier post data rather than appending.
                request.postdata = data;
                return this;
            }

            /**
             * Adds binary data which will be sent as a multipart form data while making POST requests. Mostly used to upload files.
             * @param fieldName The name of the field to be included in the multipart form data which holds the binary data.
             * @param data The binary data that will be included in the multipart form.
             * @param filename The sets the filename attribute in the Content-Disposition header
             * @param mimetype The sets the MIME type attribute in the Content-Disposition header
             */
            public HttpRequest.Builder AddBinaryData(String fieldName, byte[] data, String filename = null, String mimetype = null) {

                if (request.formBinaryDataList == null) {
                    request.formBinaryDataList = new LinkedList<FormBinaryData>();
                }

                var formData = new FormBinaryData();
                formData.fieldname = fieldName;
                formData.contents = data;
                formData.filename = filename;
                formData.mimeType = mimetype;

                request.formBinaryDataList.AddLast(formData);
                return this;
            }

            public HttpRequest.Builder AddFormField(String key, String value) {
                if (request.formFields == null) {
                    request.formFields = new Dictionary<string, string>();
                }

                request.formFields.Add(key, value);
                return this;
            }

            /// <summary>
            /// With url "api/score" and one parameter b = "x y", the result is "api/score?b=x%20y":
            /// the base is URI-escaped, the pair appended with a trailing '&amp;', and that '&amp;'
            /// trimmed.
            /// </summary>
            public virtual HttpRequest Build() {
                var url = request.Url;

                if (request.Parameters != null) {
                    var sb = new StringBuilder(System.Uri.EscapeUriString(url));

                    if (url.EndsWith("/")) {
                        url = url.TrimEnd(new char[] { '/' });
                    }

                    // Each parameter key and value is percent-encoded before it is appended, so
                    // '&' or '=' inside a value stays part of that value.
                    sb.Append("?");
                    foreach (KeyValuePair<String, String> pair in request.Parameters) {
                        sb.Append(System.Uri.EscapeDataString(pair.Key)).Append("=").Append(System.Uri.EscapeDataString(pair.Value ?? string.Empty)).Append("&");   
                    }

                    url = sb.ToString();

                    if (url.EndsWith("&")) {
                        url = url.TrimEnd(new char[] { '&' });
                    }
                }

                // Without parameters the URL is only URI-escaped.
                request.Url = request.Parameters != null ? url : System.Uri.EscapeUriString(url);

                if (request.RequestId == null) {
                    // A GUID string is 36 characters, so Substring(30) keeps its last six
                    // characters as the id.
                    request.RequestId = System.Guid.NewGuid().ToString().Substring(30);
                }

                if (request.method == RequestMethod.POST)
                {
                    // A POST with no form fields gets one pair with an empty key and empty value,
                    // so its FormFields is never null or empty.
                    request.formFields = request.formFields ?? new Dictionary<string, string>();

                    if (request.formFields.Count == 0)
                    {
                        request.formFields.Add(string.Empty, string.Empty);
                    }
                }

                return request;
            }
        }

        public class PeakBuilder : Builder
        {
            public PeakBuilder(string url, RequestMethod method) : base(url, method) { }

            public override HttpRequest Build()
            {
                // These are added only when the caller has not set them, and since they always
                // exist the base Build always takes the query-string branch.
                AddParameterIfMissing("os", BuildInfo.OperatingSystem);
                AddParameterIfMissing("version", BuildInfo.BuildNumber);
                AddParameterIfMissing("device_type", BuildInfo.DeviceType.ToString());
                AddParameterIfMissing("device_id", BuildInfo.DeviceUID);
                AddParameterIfMissing("locale", BuildInfo.LanguageCode);

                return base.Build();
            }
        }
    }
}
