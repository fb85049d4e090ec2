/*
 * HTTP verbs a request can use. Get is 0, so it is also the default.
 */
namespace Wellezo.Core.Net
{
    public enum WebMethod
    {
        Get,
        Post,
        Put,
        Delete
    }
}
