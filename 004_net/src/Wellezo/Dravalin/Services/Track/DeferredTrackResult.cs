/*
 * Holds either a batch key or an ErrorInfo passed to the Result base.
 */
using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Track
{
    public class DeferredTrackResult : Result
    {
        public DeferredTrackResult(string batchKey)
        {
            BatchKey = batchKey;
        }

        /// <summary>
        /// BatchKey stays null on this error path.
        /// </summary>
        public DeferredTrackResult(ErrorInfo error) : base(error)
        {

        }

        public string BatchKey { get; private set; }
    }
}
