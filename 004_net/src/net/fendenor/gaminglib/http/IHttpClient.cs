/*
 * Declares the HTTP client contract: Send takes a request and optional success, error and progress
 * callbacks, and SetTimeout sets the timeout.
 */
namespace net.fendenor.gaminglib.http
{
  public enum RequestMethod { POST, GET };

  public delegate void ProgressCallback(float progress);

  public delegate void SuccessCallback(HttpResponse response);

  public delegate void ErrorCallback(HttpError error);

  public interface IHttpClient
  {
    /// <summary>
    /// All three callbacks default to null, so a caller may send without observing any outcome.
    /// </summary>
    void Send(HttpRequest request, SuccessCallback responseCallback = null,
        ErrorCallback errorCallback = null, ProgressCallback progressCallback = null);

    void SetTimeout(float timeout);
  }
}
