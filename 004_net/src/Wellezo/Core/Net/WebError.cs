/*
 * Outcome codes for a web request: None is positive 1 and each error is a negative number.
 */
using System;

namespace Wellezo.Core.Net
{
    public enum WebError
    {
        /// <summary>
        /// default(WebError) is 0, which matches no member, so an unset field is neither None nor
        /// an error.
        /// </summary>
        None = 1,
        UnknownError = -1,
        NoInternet = -2,
        NoDns = -3,
        Timeout = -4,
        /// <summary>
        /// ConnectionLost is obsolete in favour of NetworkingError at -10.
        /// </summary>
        [Obsolete("This has been replaced by NetworkingError, covering all low-level networking errors that occur even after retrying.")]
        ConnectionLost = -5,
        Status = -6,
        ProgressTimeout = -7,
        BadRequest = -8,
        SslError = -9,
        NetworkingError = -10,
        Canceled = -11
    }
}
