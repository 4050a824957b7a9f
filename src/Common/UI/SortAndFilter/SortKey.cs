using System;
using System.Collections.Generic;

namespace Belretec.Common.UI.SortAndFilter
{
    /// <summary>
    /// One way of ordering T. The subclass compares in normal order; ReverseOrder turns the
    /// result round, and starts from the key's default direction.
    /// </summary>
    public abstract class SortKey<T> : ISortKey, IComparer<T>
    {
        protected SortKey()
        {
            ReverseOrder = DefaultReverseOrder;
        }

        public abstract SortKeyEnum Id { get; }

        public abstract string Name { get; }

        public bool ReverseOrder { get; set; }

        protected abstract bool DefaultReverseOrder { get; }

        protected abstract int CompareNormalOrder(T t1, T t2);

        /// <summary>
        /// Only the sign of the subclass result counts.
        /// </summary>
        public int Compare(T t1, T t2)
        {
            var result = Math.Sign(CompareNormalOrder(t1, t2));
            return ReverseOrder ? -result : result;
        }
    }
}
