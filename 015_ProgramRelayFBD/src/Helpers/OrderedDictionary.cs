/*
 * Pairs a hash lookup with a key list. The dictionary answers lookups, and the list fixes the
 * order used by Values and enumeration. Values and the enumerator copy into a new list first, so
 * the result does not change if the dictionary is changed afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.Helpers
{
	/// <summary>
	/// A dictionary that keeps its entries in the order they were added or moved to.
	/// </summary>
	internal sealed class OrderedDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
		private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();
		private readonly List<TKey> _keys = new List<TKey>();

		public TValue this[TKey key]
		{
			get => _items[key];
			set
			{
				// Only a new key is appended; assigning to an existing key keeps its position.
				if (!_items.ContainsKey(key))
					_keys.Add(key);
				_items[key] = value;
			}
		}

		public IEnumerable<TValue> Values => _keys.Select(key => _items[key]).ToList();

		public bool ContainsKey(TKey key) => _items.ContainsKey(key);

		public bool TryGetValue(TKey key, out TValue value) => _items.TryGetValue(key, out value);

		/// <summary>
		/// The key list is changed only when the dictionary actually held the key.
		/// </summary>
		public bool Remove(TKey key) => _items.Remove(key) && _keys.Remove(key);

		public void Clear()
		{
			_items.Clear();
			_keys.Clear();
		}

		/// <summary>
		/// Moves the entry right after the one with afterKey; an unknown afterKey moves it to the top.
		/// </summary>
		public void ChangeItemPosition(TKey key, TKey afterKey)
		{
			if (!_items.ContainsKey(key) || EqualityComparer<TKey>.Default.Equals(key, afterKey))
				return;

			_keys.Remove(key);
			// IndexOf gives -1 for an unknown afterKey, so the key is inserted at index 0.
			_keys.Insert(_keys.IndexOf(afterKey) + 1, key);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() =>
			_keys.Select(key => new KeyValuePair<TKey, TValue>(key, _items[key])).ToList().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	internal static class OrderedDictionaryExtensions
	{
		public static OrderedDictionary<TKey, TValue> ToOrderedDictionary<TSource, TKey, TValue>(this IEnumerable<TSource> source,
			Func<TSource, TKey> keySelector, Func<TSource, TValue> valueSelector)
		{
			var result = new OrderedDictionary<TKey, TValue>();
			foreach (var item in source)
			{
				var key = keySelector(item);
				// A repeated key throws, instead of the indexer silently overwriting the first
				// value.
				if (result.ContainsKey(key))
					throw new ArgumentException(key.ToString());
				result[key] = valueSelector(item);
			}
			return result;
		}
	}
}
