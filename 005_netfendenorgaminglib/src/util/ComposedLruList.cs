/*
 * Keeps up to Size key/value pairs in a linked list ordered from least to most recently used, with
 * a dictionary mapping each key to its list node for direct lookup. Add and Get move the touched
 * entry to the tail. When a new key arrives at capacity, the head entry is evicted and its value
 * is returned by Add.
 */
namespace net.fendenor.gaminglib.util {
    using System;
    using System.Collections.Generic;

	public class ComposedLruList<K, V> where K: class where V: class {
		private LinkedList<KeyValuePair<K, V>> list;
		private Dictionary<K, LinkedListNode<KeyValuePair<K, V>>> dictionary;
		public ComposedLruList(int size){
			Size = size;
			list = new LinkedList<KeyValuePair<K, V>>();
			dictionary = new Dictionary<K, LinkedListNode<KeyValuePair<K, V>>>();
		}

		public int Size {
			get;
			private set;
		}

		public V Add(K key, V value) {
			if (key == null || value == null) {
				throw new ArgumentException ("Key or Value cannot be null.");
			}
			LinkedListNode<KeyValuePair<K, V>> removedFromDictionary = null;
			var newValue = new KeyValuePair<K, V> (key, value);
			var dictionaryCount = dictionary.Count;
			// Eviction happens only for a key not already present; re-adding an existing key at
			// capacity just updates it. For example, with Size 2 holding A then B, Add(C) evicts
			// A.
			if (dictionaryCount >= Size && list.First != null && !dictionary.ContainsKey (key)) {
				dictionary.TryGetValue (list.First.Value.Key, out removedFromDictionary); 	//first get element which will be deleted in order to return it later
				dictionary.Remove (list.First.Value.Key); 											//remove from dictionary
				list.RemoveFirst (); 															//remove from linkedlist
			}
			LinkedListNode<KeyValuePair<K, V>> existing;
			dictionary.TryGetValue (key, out existing);
			if (existing == null) {
				var node = list.AddLast (newValue);
				dictionary.Add (key, node);
			} else {
				// The existing node is moved rather than recreated, so the dictionary's reference
				// to it stays valid.
				list.Remove (existing);
				list.AddLast (existing);
				existing.Value = newValue;
			}
			return removedFromDictionary == null ? null : removedFromDictionary.Value.Value;
		}

		public V Get(K key){
			if (key == null) {
				throw new ArgumentException ("Key cannot be null.");
			}
			LinkedListNode<KeyValuePair<K, V>> node;
			dictionary.TryGetValue (key, out node);
			if (node != null) {
				// Moving the node to the tail marks it most recently used, so it is evicted last.
				list.Remove (node);
				list.AddLast (node);
				return node.Value.Value;
			} else {
				return null;
			}
		}

		public V Remove(K key){
			if (key == null) {
				throw new ArgumentException ("Key cannot be null.");
			}
			LinkedListNode<KeyValuePair<K, V>> result;
			dictionary.TryGetValue (key, out result);
			if (result != null) {
				// The list and the dictionary are updated together so they keep the same set of
				// keys.
				list.Remove (dictionary [key]); // remove from linkedlist
				dictionary.Remove (key); // remove from dictionary
				return result.Value.Value;
			} else {
				return null;
			}
		}

		public void Clear(){
			list.Clear ();
			dictionary.Clear ();
		}
	}
}
