/*
 * Holds either one bool per call, or an ErrorInfo passed to the Result base together with a retry
 * flag.
 */
using System.Collections.Generic;

using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
    public class TrackMultiResult : Result
    {
        public TrackMultiResult(List<bool> callResults)
        {
            CallResults = callResults;
            // A result built from call outcomes is never retryable.
            IsRetryable = false;
        }

        /// <summary>
        /// CallResults stays null on this error path.
        /// </summary>
        public TrackMultiResult(ErrorInfo error, bool isRetryable) : base(error)
        {
            IsRetryable = isRetryable;
        }

        public List<bool> CallResults { get; private set; }
        public bool IsRetryable { get; private set; }
    }
}
