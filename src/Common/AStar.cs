using System;
using System.Collections.Generic;

namespace Belretec.Common
{
    /// <summary>
    /// A* search over nodes that know their neighbours. Entering a node costs cost(node); the
    /// heuristic must not overestimate the remaining cost for the path to be a cheapest one.
    /// </summary>
    public static class AStar
    {
        public class Path<T>
        {
            /// <summary>
            /// From start to goal, both included.
            /// </summary>
            public List<T> path;
            public int cost;
        }

        /// <summary>
        /// Null when goal cannot be reached from start.
        /// </summary>
        public static Path<T> FindPath<T>(T start, T goal, Func<T, int> cost, Func<T, int> heuristic)
            where T : class, IHasNeighbours<T>
        {
            var costSoFar = new Dictionary<T, int> { { start, 0 } };
            var cameFrom = new Dictionary<T, T>();
            var closed = new HashSet<T>();
            // Ties on the estimate are broken by insertion order, so the search is deterministic.
            var open = new SortedSet<(int estimate, long order, T node)>(
                Comparer<(int estimate, long order, T node)>.Create((a, b) =>
                    a.estimate != b.estimate ? a.estimate.CompareTo(b.estimate) : a.order.CompareTo(b.order)));
            long order = 0;
            open.Add((heuristic(start), order++, start));

            while (open.Count > 0)
            {
                var current = open.Min;
                open.Remove(current);
                var node = current.node;
                if (closed.Contains(node))
                    continue;
                if (node == goal)
                    return new Path<T> { path = Rebuild(cameFrom, goal), cost = costSoFar[goal] };
                closed.Add(node);

                foreach (var neighbourNode in node.Neighbours)
                {
                    var neighbour = neighbourNode as T;
                    if (neighbour == null || closed.Contains(neighbour))
                        continue;
                    var newCost = costSoFar[node] + cost(neighbour);
                    if (costSoFar.TryGetValue(neighbour, out var known) && known <= newCost)
                        continue;
                    costSoFar[neighbour] = newCost;
                    cameFrom[neighbour] = node;
                    open.Add((newCost + heuristic(neighbour), order++, neighbour));
                }
            }
            return null;
        }

        private static List<T> Rebuild<T>(Dictionary<T, T> cameFrom, T goal)
        {
            var path = new List<T> { goal };
            var node = goal;
            while (cameFrom.TryGetValue(node, out var previous))
            {
                path.Add(previous);
                node = previous;
            }
            path.Reverse();
            return path;
        }
    }
}
