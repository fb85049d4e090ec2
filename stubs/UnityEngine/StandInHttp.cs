// Stand-in transport for the Unity engine's WWW and UnityWebRequest (not an engine API): real
// HTTP through HttpClient, off the main thread, so a coroutine that waits on a request sees it
// finish in a later frame. The GINRUMMY_WEB_ADDRESS setting replaces the scheme, host and port
// of every URL.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal sealed class StandInHttpResult
    {
        public long Code;
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public string Error;
        public bool NetworkError;
    }

    internal static class StandInHttp
    {
        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        public static string Rewrite(string url)
        {
            string address = StandInSettings.WebAddress;
            Uri uri;
            Uri target;
            if (address == null || !Uri.TryCreate(url, UriKind.Absolute, out uri) || !Uri.TryCreate(address, UriKind.Absolute, out target))
            {
                return url;
            }
            UriBuilder builder = new UriBuilder(uri);
            builder.Scheme = target.Scheme;
            builder.Host = target.Host;
            builder.Port = target.Port;
            return builder.Uri.AbsoluteUri;
        }

        public static Task<StandInHttpResult> Send(string method, string url, byte[] body, string contentType,
            IDictionary<string, string> headers, int timeoutSeconds, CancellationToken cancel)
        {
            return Task.Run(() => SendAsync(method, url, body, contentType, headers, timeoutSeconds, cancel));
        }

        private static async Task<StandInHttpResult> SendAsync(string method, string url, byte[] body, string contentType,
            IDictionary<string, string> headers, int timeoutSeconds, CancellationToken cancel)
        {
            StandInHttpResult result = new StandInHttpResult();
            CancellationTokenSource timeout = new CancellationTokenSource();
            if (timeoutSeconds > 0)
            {
                timeout.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            }
            try
            {
                using (CancellationTokenSource linked = CancellationTokenSource.CreateLinkedTokenSource(cancel, timeout.Token))
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), Rewrite(url)))
                {
                    if (body != null)
                    {
                        request.Content = new ByteArrayContent(body);
                        if (!string.IsNullOrEmpty(contentType))
                        {
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        }
                    }
                    // A header that the request cannot carry (Content-Type and the other content
                    // headers) goes on the body, replacing contentType; with no body it is dropped.
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> header in headers)
                        {
                            if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(header.Key);
                                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = await s_Client.SendAsync(request, linked.Token).ConfigureAwait(false))
                    {
                        result.Code = (long)response.StatusCode;
                        result.Body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        result.Headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        AddHeaders(result.Headers, response.Headers);
                        AddHeaders(result.Headers, response.Content.Headers);
                        if (result.Code >= 400)
                        {
                            result.Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                result.NetworkError = true;
                result.Error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                result.NetworkError = true;
                result.Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally
            {
                timeout.Dispose();
            }
            return result;
        }

        private static void AddHeaders(Dictionary<string, string> target, HttpHeaders headers)
        {
            foreach (KeyValuePair<string, IEnumerable<string>> header in headers)
            {
                target[header.Key] = string.Join(", ", header.Value);
            }
        }
    }
}
