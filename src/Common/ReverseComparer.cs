/*
 * Sorts in descending order by negating each pair's CompareTo result.
 */
using System.Collections.Generic;
using Elrezo;

namespace Belretec.Common
{
    public class ReverseComparer<T> : IComparer<T> where T : System.IComparable<T>
    {
        public int Compare(T x, T y)
        {
            return -1 * x.CompareTo(y);
        }
    }
}
