namespace net.fendenor.gaminglib.caching {

    /// <summary>
    /// In-memory cache by key. Get returns null for a key that is not held.
    /// </summary>
    public interface IMemoryCache<T> {
        T Get(string key);
        void Put(string key, T value);
        void Remove(string key);
        void Clear();
    }
}
