namespace Wellezo.Core.Util
{
    /// <summary>
    /// Why an operation failed: Error is a short code such as "Timeout" or "Status", Message the
    /// details.
    /// </summary>
    public class ErrorInfo
    {
        public ErrorInfo(string error, string message)
        {
            Error = error;
            Message = message;
        }

        public string Error { get; private set; }

        public string Message { get; private set; }

        public override string ToString()
        {
            return Error + ": " + Message;
        }
    }
}
