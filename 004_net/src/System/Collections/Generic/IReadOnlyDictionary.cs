/*
 * Read-only key lookup contract: an indexer, key and value sequences, a presence check, a
 * non-throwing lookup, and pair enumeration.
 */
namespace System.Collections.Generic
{
	public interface IReadOnlyDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, IEnumerable
	{
		TValue this[TKey key] { get; }

		IEnumerable<TKey> Keys { get; }

		IEnumerable<TValue> Values { get; }

		bool ContainsKey(TKey key);

		bool TryGetValue(TKey key, out TValue value);
	}
}
