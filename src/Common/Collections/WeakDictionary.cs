/*
 * Stores each value as a WeakReference under a strongly held key, so keys stay until removed while
 * values can be collected. Keyed reads go through TryGetValue, which drops an entry whose value is
 * gone. Alive yields only the entries still reachable and feeds Keys, Values, Count, CopyTo and
 * enumeration, and it removes nothing. Each of those builds a list, whose strong references keep
 * the values alive while the list exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Common.Collections
{
    /// <summary>
    /// A dictionary that holds its values by weak reference: a value that nothing else keeps is
    /// collected, and its entry then counts as missing.
    /// </summary>
    public class WeakDictionary<TKey, TValue> : IDictionary<TKey, TValue> where TValue : class
    {
        private readonly Dictionary<TKey, WeakReference<TValue>> entries = new Dictionary<TKey, WeakReference<TValue>>();

        private IEnumerable<KeyValuePair<TKey, TValue>> Alive
        {
            get
            {
                foreach (var entry in entries)
                {
                    TValue value;
                    if (entry.Value.TryGetTarget(out value))
                    {
                        yield return new KeyValuePair<TKey, TValue>(entry.Key, value);
                    }
                }
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!TryGetValue(key, out value))
                {
                    throw new KeyNotFoundException(key.ToString());
                }
                return value;
            }
            // Overwrites any entry, live or not; only a weak reference is held, so the value stays
            // only while something else keeps it.
            set { entries[key] = new WeakReference<TValue>(value); }
        }

        public ICollection<TKey> Keys
        {
            get { return Alive.Select(e => e.Key).ToList(); }
        }

        public ICollection<TValue> Values
        {
            get { return Alive.Select(e => e.Value).ToList(); }
        }

        public int Count
        {
            // Walks every entry on each call, and the result can fall between two calls with no
            // change made, as values get collected.
            get { return Alive.Count(); }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            // ContainsKey goes through TryGetValue, so a key whose value was collected counts as
            // free and its old entry is dropped before the new one is written.
            if (ContainsKey(key))
            {
                throw new ArgumentException("An item with the same key has already been added.");
            }
            this[key] = value;
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            entries.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            TValue value;
            return TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
        }

        public bool ContainsKey(TKey key)
        {
            TValue value;
            return TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            Alive.ToList().CopyTo(array, arrayIndex);
        }

        public bool Remove(TKey key)
        {
            return entries.Remove(key);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            return Contains(item) && entries.Remove(item.Key);
        }

        /// <summary>
        /// A collected value removes its entry.
        /// </summary>
        public bool TryGetValue(TKey key, out TValue value)
        {
            WeakReference<TValue> reference;
            if (entries.TryGetValue(key, out reference))
            {
                if (reference.TryGetTarget(out value))
                {
                    return true;
                }
                entries.Remove(key);
            }
            // The out parameter must be set on every path; null is the miss result since TValue is
            // a class.
            value = null;
            return false;
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The list is filled before the caller iterates, so changing the dictionary inside the
            // loop does not disturb the walk over entries.
            return Alive.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
