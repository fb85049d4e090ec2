/*
 * Load outcome for the logger. None is 1 and failures are negative, so the default value 0 matches
 * no member.
 */
namespace Wellezo.Core.ZLogger
{
    public enum ZLoggerLoadError
    {
        None = 1,
        Unknown = -1,
        NotFound = -2,
        InvalidFormat = -3
    }
}
