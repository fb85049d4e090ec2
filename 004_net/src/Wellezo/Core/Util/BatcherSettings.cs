namespace Wellezo.Core.Util
{
    /// <summary>
    /// How a batcher groups its jobs: at most MaxBatchSize jobs a batch, sent every
    /// FlushIntervalSeconds.
    /// </summary>
    public class BatcherSettings
    {
        public int MaxBatchSize = 50;
        public float FlushIntervalSeconds = 30f;
    }
}
