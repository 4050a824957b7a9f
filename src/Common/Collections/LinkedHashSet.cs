using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Common.Collections
{
    /// <summary>
    /// A set that enumerates its items in the order they were first added.
    /// </summary>
    public class LinkedHashSet<T> : ISet<T>
    {
        private readonly Dictionary<T, LinkedListNode<T>> nodes;
        private readonly LinkedList<T> order = new LinkedList<T>();

        public LinkedHashSet()
        {
            nodes = new Dictionary<T, LinkedListNode<T>>();
        }

        public LinkedHashSet(IEnumerable<T> items) : this()
        {
            UnionWith(items);
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Add(T item)
        {
            if (nodes.ContainsKey(item))
            {
                return false;
            }
            nodes.Add(item, order.AddLast(item));
            return true;
        }

        void ICollection<T>.Add(T item)
        {
            Add(item);
        }

        public bool Remove(T item)
        {
            LinkedListNode<T> node;
            if (!nodes.TryGetValue(item, out node))
            {
                return false;
            }
            nodes.Remove(item);
            order.Remove(node);
            return true;
        }

        public void Clear()
        {
            nodes.Clear();
            order.Clear();
        }

        public bool Contains(T item)
        {
            return nodes.ContainsKey(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            order.CopyTo(array, arrayIndex);
        }

        public void UnionWith(IEnumerable<T> other)
        {
            foreach (var item in other)
            {
                Add(item);
            }
        }

        public void IntersectWith(IEnumerable<T> other)
        {
            var keep = new HashSet<T>(other);
            foreach (var item in order.Where(i => !keep.Contains(i)).ToList())
            {
                Remove(item);
            }
        }

        public void ExceptWith(IEnumerable<T> other)
        {
            foreach (var item in other)
            {
                Remove(item);
            }
        }

        public void SymmetricExceptWith(IEnumerable<T> other)
        {
            foreach (var item in new HashSet<T>(other))
            {
                if (!Remove(item))
                {
                    Add(item);
                }
            }
        }

        public bool IsSubsetOf(IEnumerable<T> other)
        {
            return new HashSet<T>(other).IsSupersetOf(nodes.Keys);
        }

        public bool IsSupersetOf(IEnumerable<T> other)
        {
            return other.All(Contains);
        }

        public bool IsProperSupersetOf(IEnumerable<T> other)
        {
            return new HashSet<T>(other).IsProperSubsetOf(nodes.Keys);
        }

        public bool IsProperSubsetOf(IEnumerable<T> other)
        {
            return new HashSet<T>(other).IsProperSupersetOf(nodes.Keys);
        }

        public bool Overlaps(IEnumerable<T> other)
        {
            return other.Any(Contains);
        }

        public bool SetEquals(IEnumerable<T> other)
        {
            return new HashSet<T>(other).SetEquals(nodes.Keys);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return order.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
