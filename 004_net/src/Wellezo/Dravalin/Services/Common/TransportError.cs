/*
 * Transport outcome. None is 1 and failures are negative, so the default value 0 matches no
 * member.
 */
namespace Wellezo.Dravalin.Services.Common
{
    public enum TransportError
    {
        None = 1,
        Unknown = -1,
        InternalError = -2,
        CouldNotSerializeRequest = -3,
        CouldNotDeserializeResponse = -4,
        /// <summary>
        /// Timeout and PreconditionFailed are the last two codes, at -5 and -6.
        /// </summary>
        Timeout = -5,
        PreconditionFailed = -6
    }
}
