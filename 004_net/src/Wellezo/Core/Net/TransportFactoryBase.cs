namespace Wellezo.Core.Net
{
    /// <summary>
    /// Makes the transports of a network package.
    /// </summary>
    public abstract class TransportFactoryBase
    {
    }
}
