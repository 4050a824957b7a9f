/*
 * Picks one key of a weight table by laying the positive weights end to end, drawing a number
 * between zero and their total, and returning the key whose span holds it. The int overload passes
 * to WeightedRandomDrawerInt, which does the same walk in whole numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belretec
{
    /// <summary>
    /// Draws one key at random, each with a chance in proportion to its weight; keys with no
    /// positive weight are never drawn.
    /// </summary>
    public static class WeightedRandomDrawer<T>
    {
        public static T Draw(Dictionary<T, float> weights, Func<float, float, float> range = null)
        {
            var candidates = weights.Where(kv => kv.Value > 0f).ToList();
            if (candidates.Count == 0)
            {
                throw new ArgumentException("no positive weight to draw from");
            }
            var total = candidates.Sum(kv => kv.Value);
            // The range function is called as (min, max) and defaults to Unity's float Range,
            // which can return max itself. With {a: 1, b: 3} the total is 4; r = 2.5 passes a's
            // span, which ends at 1, and falls in b's, which ends at 4.
            var r = (range ?? UnityEngine.Random.Range)(0f, total);
            var cumulative = 0f;
            foreach (var candidate in candidates)
            {
                cumulative += candidate.Value;
                if (r < cumulative)
                {
                    return candidate.Key;
                }
            }
            // Reached when r equals the total, or when a custom range returns more than it; the
            // last candidate then wins.
            return candidates[candidates.Count - 1].Key;
        }

        public static T Draw(Dictionary<T, int> weights, Func<int, int, int> range = null)
        {
            return WeightedRandomDrawerInt<T>.Draw(weights, range);
        }
    }

    /// <summary>
    /// WeightedRandomDrawer for whole-number weights.
    /// </summary>
    public static class WeightedRandomDrawerInt<T>
    {
        public static T Draw(Dictionary<T, int> weights, Func<int, int, int> range = null)
        {
            var candidates = weights.Where(kv => kv.Value > 0).ToList();
            if (candidates.Count == 0)
            {
                throw new ArgumentException("no positive weight to draw from");
            }
            var total = candidates.Sum(kv => kv.Value);
            // Unity's int Range excludes max, so r runs from 0 to total - 1. With {a: 1, b: 3},
            // only r = 0 gives a, and r = 1, 2 or 3 gives b.
            var r = (range ?? UnityEngine.Random.Range)(0, total);
            var cumulative = 0;
            foreach (var candidate in candidates)
            {
                cumulative += candidate.Value;
                if (r < cumulative)
                {
                    return candidate.Key;
                }
            }
            // With the default range this line is never reached; a custom range that returns total
            // or more lands here and gives the last candidate.
            return candidates[candidates.Count - 1].Key;
        }
    }
}
