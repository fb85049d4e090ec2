using Wellezo.Core.Util;

namespace Wellezo.Dravalin.Services.Log
{
    /// <summary>
    /// The outcome of logging a batch of entries or metrics as one call.
    /// </summary>
    public class LogBatchResult : Result
    {
    }
}
