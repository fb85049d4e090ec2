namespace Wellezo.Core.Util
{
    /// <summary>
    /// The outcome of an operation: successful, or failed with its ErrorInfo. Subclasses add the
    /// data a successful operation returns.
    /// </summary>
    public class Result
    {
        protected Result()
        {
            IsSuccessful = true;
        }

        protected Result(ErrorInfo errorInfo)
        {
            IsSuccessful = false;
            ErrorInfo = errorInfo;
        }

        public bool IsSuccessful { get; private set; }

        public ErrorInfo ErrorInfo { get; private set; }

        public static Result Success()
        {
            return new Result();
        }

        public static Result Failure(ErrorInfo errorInfo)
        {
            return new Result(errorInfo);
        }
    }
}
