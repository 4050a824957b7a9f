/*
 * Dictionary contract that also orders its entries: beside key lookup it adds Insert and an int
 * indexer, so an implementation must keep keys and positions in step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Belretec.Common.Collections
{
	public interface IOrderedDictionary<TKey, TValue> : ICollection<KeyValuePair<TKey, TValue>>, IEnumerable<KeyValuePair<TKey, TValue>>, IEnumerable, ICollection, IDictionary<TKey, TValue>, IDictionary, IOrderedDictionary
	{
		void Add(TKey key, TValue value);

		void Insert(int index, TKey key, TValue value);

		TValue this[int index] { get; set; }
	}
}
