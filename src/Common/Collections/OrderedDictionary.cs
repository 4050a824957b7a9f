/*
 * Keeps values in a Dictionary for keyed lookup and the keys in a List that fixes enumeration
 * order and positions, and each add or remove touches both so they hold the same keys. Keyed reads
 * go straight to the dictionary, positional reads map an index to its key through the list, and
 * enumeration walks the list and looks each value up. The non-generic IDictionary and
 * IOrderedDictionary members cast their object arguments and pass them on to the generic ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Common.Collections
{
    /// <summary>
    /// Dictionary that enumerates its entries in insertion order and can also be reached by
    /// position.
    /// </summary>
    public class OrderedDictionary<TKey, TValue> : IOrderedDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> dict;
        /// <summary>
        /// Position i of this list is the key at index i; it holds exactly the keys of dict, each
        /// once.
        /// </summary>
        private readonly List<TKey> keys = new List<TKey>();

        /// <summary>
        /// The cast picks the comparer constructor, since a bare null would also match the
        /// IDictionary one; a null comparer means the default equality of TKey.
        /// </summary>
        public OrderedDictionary() : this((IEqualityComparer<TKey>)null) { }

        public OrderedDictionary(IEqualityComparer<TKey> comparer)
        {
            dict = new Dictionary<TKey, TValue>(comparer ?? EqualityComparer<TKey>.Default);
        }

        public OrderedDictionary(IDictionary<TKey, TValue> source) : this(source, null) { }

        /// <summary>
        /// Entries are added in the order source enumerates them; two keys that comparer calls
        /// equal, such as "a" and "A" under an ignore-case comparer, make Add throw.
        /// </summary>
        public OrderedDictionary(IDictionary<TKey, TValue> source, IEqualityComparer<TKey> comparer) : this(comparer)
        {
            foreach (var pair in source)
                Add(pair.Key, pair.Value);
        }

        #region Generic

        public int Count => keys.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// A read-only wrapper over the key list, so it follows later changes, whereas Values below
        /// is a copy taken at the call.
        /// </summary>
        public ICollection<TKey> Keys => keys.AsReadOnly();

        public ICollection<TValue> Values => keys.Select(k => dict[k]).ToList().AsReadOnly();

        public TValue this[TKey key]
        {
            get { return dict[key]; }
            // A new key goes to the end and an existing one keeps its place: with keys [a, b],
            // setting c gives [a, b, c], while setting a again leaves the order alone.
            set
            {
                if (!dict.ContainsKey(key))
                    keys.Add(key);
                dict[key] = value;
            }
        }

        public TValue this[int index]
        {
            get { return dict[keys[index]]; }
            // Replaces the value at that position without moving the key; an index outside
            // 0..Count-1 throws from the list.
            set { dict[keys[index]] = value; }
        }

        public void Add(TKey key, TValue value)
        {
            // dict.Add runs first so a duplicate key throws before the key list is touched.
            dict.Add(key, value);
            keys.Add(key);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public void Insert(int index, TKey key, TValue value)
        {
            // Count itself is allowed and appends; the range is checked before anything changes,
            // and dict.Add runs before keys.Insert, so a failure leaves both as they were.
            if (index < 0 || index > keys.Count)
                throw new ArgumentOutOfRangeException(nameof(index));
            dict.Add(key, value);
            keys.Insert(index, key);
        }

        public bool ContainsKey(TKey key)
        {
            return dict.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // Values are compared with the default equality of TValue, not with the key comparer.
            return dict.TryGetValue(item.Key, out var value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return dict.TryGetValue(key, out value);
        }

        public bool Remove(TKey key)
        {
            if (!dict.Remove(key))
                return false;
            // IndexOf compares with the dictionary's comparer, so the stored key is found even
            // when the caller passes an equal but different one, for example "A" for "a" under an
            // ignore-case comparer; the search is linear in Count.
            keys.RemoveAt(IndexOf(key));
            return true;
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public void RemoveAt(int index)
        {
            // Reading keys[index] first means a bad index throws before dict changes.
            dict.Remove(keys[index]);
            keys.RemoveAt(index);
        }

        public void Clear()
        {
            dict.Clear();
            keys.Clear();
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // Writes the pairs in insertion order from arrayIndex on.
            foreach (var pair in this)
                array[arrayIndex++] = pair;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // Each value is looked up as it is reached; adding or removing a key during the loop
            // changes the list, and its enumerator then throws.
            foreach (var key in keys)
                yield return new KeyValuePair<TKey, TValue>(key, dict[key]);
        }

        private int IndexOf(TKey key)
        {
            var comparer = dict.Comparer;
            for (int i = 0; i < keys.Count; i++)
                if (comparer.Equals(keys[i], key))
                    return i;
            return -1;
        }

        #endregion

        #region Non-generic

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            // Both dictionary enumerators wrap the generic one, so they also follow insertion
            // order.
            return new Enumerator(this);
        }

        IDictionaryEnumerator System.Collections.Specialized.IOrderedDictionary.GetEnumerator()
        {
            return new Enumerator(this);
        }

        object System.Collections.Specialized.IOrderedDictionary.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (TValue)value; }
        }

        void System.Collections.Specialized.IOrderedDictionary.Insert(int index, object key, object value)
        {
            Insert(index, (TKey)key, (TValue)value);
        }

        object IDictionary.this[object key]
        {
            // Unlike the generic indexer, a key of the wrong type or a missing key gives null
            // instead of throwing.
            get { return key is TKey k && dict.TryGetValue(k, out var v) ? (object)v : null; }
            set { this[(TKey)key] = (TValue)value; }
        }

        /// <summary>
        /// An array copied at the call, in insertion order.
        /// </summary>
        ICollection IDictionary.Keys => keys.ToArray();

        ICollection IDictionary.Values => Values.ToArray();

        bool IDictionary.IsFixedSize => false;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        void IDictionary.Add(object key, object value)
        {
            Add((TKey)key, (TValue)value);
        }

        bool IDictionary.Contains(object key)
        {
            return key is TKey k && ContainsKey(k);
        }

        void IDictionary.Remove(object key)
        {
            // A key of another type is ignored rather than cast.
            if (key is TKey k)
                Remove(k);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (var pair in this)
                array.SetValue(new DictionaryEntry(pair.Key, pair.Value), index++);
        }

        private class Enumerator : IDictionaryEnumerator
        {
            private readonly IEnumerator<KeyValuePair<TKey, TValue>> inner;

            public Enumerator(OrderedDictionary<TKey, TValue> owner)
            {
                inner = owner.GetEnumerator();
            }

            public DictionaryEntry Entry => new DictionaryEntry(inner.Current.Key, inner.Current.Value);
            public object Key => inner.Current.Key;
            public object Value => inner.Current.Value;
            public object Current => Entry;
            public bool MoveNext() => inner.MoveNext();
            public void Reset() => inner.Reset();
        }

        #endregion
    }
}
