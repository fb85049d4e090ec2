using System;
using net.fendenor.gaminglib.util;

namespace net.fendenor.gaminglib.caching {

    /// <summary>
    /// Memory cache that holds at most the size given to Initialize and drops the least recently
    /// used item when full. Each item that leaves through eviction or Remove is handed to the
    /// removal callback. Initialize must run before the cache is used.
    /// </summary>
    public class LruCache<T> : IMemoryCache<T> where T : class {
        private ComposedLruList<string, T> list;
        private Action<T> onRemove;

        public void Initialize(int size, Action<T> onRemove) {
            this.list = new ComposedLruList<string, T>(size);
            this.onRemove = onRemove;
        }

        public T Get(string key) {
            return list.Get(key);
        }

        public void Put(string key, T value) {
            Removed(list.Add(key, value));
        }

        public void Remove(string key) {
            Removed(list.Remove(key));
        }

        public void Clear() {
            list.Clear();
        }

        private void Removed(T item) {
            if (item != null && onRemove != null) {
                onRemove(item);
            }
        }
    }
}
