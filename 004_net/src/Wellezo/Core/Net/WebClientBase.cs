/*
 * Abstract factory for one web request from a method, URL and optional body.
 */
namespace Wellezo.Core.Net
{
    public abstract class WebClientBase
    {
        public abstract WebRequestBase CreateRequest(WebMethod method, string url, byte[] payload);
    }
}
