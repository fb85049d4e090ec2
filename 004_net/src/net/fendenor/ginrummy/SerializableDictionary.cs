using System;
using System.Collections.Generic;
using UnityEngine;

namespace net.fendenor.ginrummy
{
    /// <summary>
    /// A dictionary the engine can serialize: the entries are kept in two parallel lists, and
    /// the lookup is rebuilt from them on first use.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue>
    {
        [SerializeField]
        private List<TKey> keys = new List<TKey>();

        [SerializeField]
        private List<TValue> values = new List<TValue>();

        private Dictionary<TKey, TValue> lookup;

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (lookup == null)
            {
                lookup = new Dictionary<TKey, TValue>();
                // A key listed twice keeps its last value.
                for (int i = 0; i < keys.Count && i < values.Count; i++)
                {
                    lookup[keys[i]] = values[i];
                }
            }
            return lookup.TryGetValue(key, out value);
        }
    }
}
