namespace Wellezo.Core.Util
{
    /// <summary>
    /// How a batcher groups its jobs.
    /// </summary>
    public class BatcherSettings
    {
    }
}
