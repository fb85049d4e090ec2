/*
 * Log severities in rising order from Trace (0) to Error (4), so levels can be compared
 * numerically.
 */
namespace Wellezo.Core.ZLogger
{
    public enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warn,
        Error
    }
}
