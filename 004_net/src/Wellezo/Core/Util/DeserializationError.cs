/*
 * Deserialization outcome. NoError is 1 and failures are negative, so the default value 0 matches
 * no member.
 */
namespace Wellezo.Core.Util
{
    public enum DeserializationError
    {
        NoError = 1,
        InvalidFormat = -1,
        WrongVersion = -2
    }
}
