/*
 * Keeps a set whose enumeration follows the order of first insertion. A dictionary maps each item
 * to its node in a linked list: lookups go through the dictionary, and enumeration and copying go
 * through the list. Every add and remove changes both structures together, so the two always hold
 * the same items.
 */
using System.Collections;
using System.Collections.Generic;

namespace Belretec.Common.Collections
{
    /// <summary>
    /// Set that enumerates its items in the order they were first added.
    /// </summary>
    public class LinkedHashSet<T> : ICollection<T>
    {
        /// <summary>
        /// The node stored here lets Remove unlink an item from the list without scanning it. The
        /// comparer given to the constructor decides equality.
        /// </summary>
        private readonly Dictionary<T, LinkedListNode<T>> nodes;
        private readonly LinkedList<T> list = new LinkedList<T>();

        public LinkedHashSet() : this(EqualityComparer<T>.Default) { }

        public LinkedHashSet(IEqualityComparer<T> comparer)
        {
            nodes = new Dictionary<T, LinkedListNode<T>>(comparer);
        }

        /// <summary>
        /// Duplicates keep their first position, so items 3, 1, 3, 2 enumerate as 3, 1, 2. This
        /// constructor always uses the default comparer.
        /// </summary>
        public LinkedHashSet(IEnumerable<T> items) : this()
        {
            foreach (var item in items)
                Add(item);
        }

        public int Count => nodes.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// Returns false, and keeps the first position, when the item is already in the set.
        /// </summary>
        public bool Add(T item)
        {
            if (nodes.ContainsKey(item))
                return false;
            nodes.Add(item, list.AddLast(item));
            return true;
        }

        /// <summary>
        /// The interface's Add returns nothing, so a duplicate is dropped without any sign.
        /// </summary>
        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public bool Remove(T item)
        {
            if (!nodes.TryGetValue(item, out var node))
                return false;
            nodes.Remove(item);
            // Removing the node from both structures keeps Count, read from the dictionary, equal
            // to the list's length.
            list.Remove(node);
            return true;
        }

        public bool Contains(T item)
        {
            return nodes.ContainsKey(item);
        }

        public void Clear()
        {
            nodes.Clear();
            list.Clear();
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Items are written in insertion order.
            list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
