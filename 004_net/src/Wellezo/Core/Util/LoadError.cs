/*
 * Load outcome. None is 1 and failures are negative, so the default value 0 matches no member.
 */
namespace Wellezo.Core.Util
{
    public enum LoadError
    {
        None = 1,
        Unknown = -1,
        NotFound = -2,
        InvalidFormat = -3
    }
}
