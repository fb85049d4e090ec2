namespace Wellezo.Core.Net
{
    /// <summary>
    /// Whether the network can be reached, checked periodically once started.
    /// </summary>
    public abstract class NetStatusBase
    {
        public abstract bool IsOnline { get; }

        public abstract void StartPeriodicCheck();
    }
}
