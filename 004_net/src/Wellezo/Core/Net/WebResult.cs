namespace Wellezo.Core.Net
{
    /// <summary>
    /// The end of a web request: Error is None when a response arrived with a 2xx status.
    /// </summary>
    public class WebResult
    {
        public WebResult(WebError error, int status, string text)
        {
            Error = error;
            Status = status;
            Text = text;
        }

        public WebError Error { get; private set; }

        public int Status { get; private set; }

        public string Text { get; private set; }
    }
}
