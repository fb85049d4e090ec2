/*
 * Builds each service call as a web request. It uses the settings' service URL and app id, the
 * stored or overriding session, the app secret once internal auth is set, and the extra headers.
 * It sends the request through the web client and maps the WebResult to a ServiceClientResult. The
 * session, secret and extra headers are state kept between calls and read on each call.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Wellezo.Core.Net;
using Wellezo.Core.Tasks;
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// Sends service calls through the network package's web client, with the app id and the
    /// session's token and ids in the headers.
    /// </summary>
    public class ServiceClient : ServiceClientBase
    {
        private readonly WebClientBase webClient;
        private readonly ServicesSettings settings;
        private readonly Dictionary<string, string> additionalHeaders = new Dictionary<string, string>();
        private ServiceSession session;
        private string appSecret;
        private bool hasInternalAuth;

        public ServiceClient(WebClientBase webClient, ServicesSettings settings)
        {
            this.webClient = webClient;
            this.settings = settings;
        }

        public override bool HasUserAuth
        {
            // User auth needs a session whose Token is non-empty; a session alone is not enough.
            get { return session != null && !string.IsNullOrEmpty(session.Token); }
        }

        public override bool HasInternalAuth
        {
            get { return hasInternalAuth; }
        }

        public override ServiceSession Session
        {
            get { return session; }
        }

        public override void SetSession(ServiceSession session)
        {
            this.session = session;
            // RaiseReady is called on every SetSession, including one that passes null.
            RaiseReady();
        }

        public override void SetInternalAuth(string appSecret)
        {
            this.appSecret = appSecret;
            // No method here clears internal auth once it is set.
            hasInternalAuth = true;
        }

        public override void SetAdditionnalHeaders(Dictionary<string, string> headers)
        {
            foreach (KeyValuePair<string, string> header in headers)
            {
                // Merged by key, so a later value replaces an earlier one. There is no way here to
                // remove a header.
                additionalHeaders[header.Key] = header.Value;
            }
        }

        public override Task<ServiceClientResult<string>> RequestString(string uri, WebMethod method, string request, ServiceSession overrideSession)
        {
            // An override session applies only to this call and does not replace the stored one.
            ServiceSession callSession = overrideSession ?? session;
            byte[] body = request == null ? null : Encoding.UTF8.GetBytes(request);
            // Leading slashes are trimmed, so with a service URL ending in "/", "/users" and
            // "users" give the same address.
            WebRequestBase webRequest = webClient.CreateRequest(method, settings.WellezoServiceUrl + uri.TrimStart('/'), body);
            webRequest.Headers["Content-Type"] = "application/json";
            webRequest.Headers["app-id"] = settings.WellezoAppId;
            if (callSession != null)
            {
                webRequest.Headers["Authorization"] = "Bearer " + callSession.Token;
                // Zid is formatted with ToString, while Snid is sent as the enum's integer value.
                webRequest.Headers["zid"] = callSession.Zid.ToString();
                webRequest.Headers["snid"] = ((int) callSession.Snid).ToString();
            }
            if (hasInternalAuth && appSecret != null)
            {
                webRequest.Headers["app-secret"] = appSecret;
            }
            // Applied last, so an extra header overrides any header of the same name set above,
            // Authorization included.
            foreach (KeyValuePair<string, string> header in additionalHeaders)
            {
                webRequest.Headers[header.Key] = header.Value;
            }

            return webRequest.Send().Callback(task =>
            {
                // If the send task faulted instead of completing, reading Result throws and the
                // returned task faults.
                WebResult result = task.Result;
                if (result.Error != WebError.None)
                {
                    // The code is the WebError name, and the message is the status and text. For
                    // example, a 404 with body "not found" gives Error "Status" and Message "404
                    // not found".
                    return new ServiceClientResult<string>(new ErrorInfo(result.Error.ToString(), result.Status + " " + result.Text));
                }
                return new ServiceClientResult<string>(result.Text);
            });
        }

        public override void Dispose()
        {
            // Only the session is dropped; the app secret, internal auth and extra headers remain.
            session = null;
        }
    }
}
