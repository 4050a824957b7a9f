using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Belretec.Battle
{
    public static class BattleEnumerableExtensions
    {
        /// <summary>
        /// Walks the three sequences side by side and stops at the end of the shortest.
        /// </summary>
        public static IEnumerable<TResult> Zip3<T1, T2, T3, TResult>(this IEnumerable<T1> first, IEnumerable<T2> second, IEnumerable<T3> third, Func<T1, T2, T3, TResult> resultSelector)
        {
            using (var e1 = first.GetEnumerator())
            using (var e2 = second.GetEnumerator())
            using (var e3 = third.GetEnumerator())
            {
                while (e1.MoveNext() && e2.MoveNext() && e3.MoveNext())
                    yield return resultSelector(e1.Current, e2.Current, e3.Current);
            }
        }

        /// <summary>
        /// The population standard deviation of the selected values; the source must not be
        /// empty.
        /// </summary>
        public static float StandardDeviation<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector)
        {
            var values = source.Select(selector).ToList();
            var mean = values.Average();
            var variance = values.Sum(v => (v - mean) * (v - mean)) / values.Count;
            return (float)Math.Sqrt(variance);
        }
    }

    public static class ListExtensions
    {
        /// <summary>
        /// The items separated by spaces, for logs.
        /// </summary>
        public static string Stringify<T>(IEnumerable<T> list)
        {
            var sb = new StringBuilder();
            foreach (var item in list)
            {
                if (sb.Length > 0)
                    sb.Append(' ');
                sb.Append(item);
            }
            return sb.ToString();
        }
    }
}
