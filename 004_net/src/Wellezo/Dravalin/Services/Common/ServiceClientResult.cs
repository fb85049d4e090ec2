using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Common
{
    /// <summary>
    /// The answer of a service call: its Value when successful.
    /// </summary>
    public class ServiceClientResult<T> : Result
    {
        public ServiceClientResult(T value)
        {
            Value = value;
        }

        public ServiceClientResult(ErrorInfo error) : base(error)
        {
        }

        public T Value { get; private set; }
    }
}
