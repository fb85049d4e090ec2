namespace net.fendenor.gaminglib.pooling {

    /// <summary>
    /// Hands out reusable instances; null when the pool is exhausted.
    /// </summary>
    public interface IPool<T> {
        T GetInstance();
    }
}
