/*
 * How a batch asks to be retried. None is 0, so it is the default.
 */
namespace Wellezo.Core.Util
{
    public enum BatchRetryType {
        None,
        CountedRetry,
        UncountedRetry
    }
}
