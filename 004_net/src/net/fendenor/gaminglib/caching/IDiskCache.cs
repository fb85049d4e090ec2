namespace net.fendenor.gaminglib.caching {

    /// <summary>
    /// Cache of byte data on disk by key. Get returns null for a key that is not held. Callers use
    /// it from worker threads.
    /// </summary>
    public interface IDiskCache {
        byte[] Get(string key);
        void Put(string key, byte[] data);
        void Remove(string key);
        void Clear();
    }
}
