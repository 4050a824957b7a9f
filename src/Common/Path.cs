/*
 * A chain of nodes with a running cost, for path searches. NewPathAddedStep copies the path and
 * appends one step, so branches do not share a list and the original is unchanged. For example,
 * start A, add B at cost 3, then add C at cost 2: the result is A, B, C with LastStep C and
 * TotalCost 5, while the shorter paths keep their own lists.
 */
using System.Collections.Generic;

namespace Belretec.Common
{
    public class Path<TNode>
    {
        public List<TNode> path;

        public TNode LastStep { get; protected set; }
        public int TotalCost { get; protected set; }

        /// <summary>
        /// With this constructor, LastStep stays default(TNode) until a step is added.
        /// </summary>
        public Path() 
        {
            this.path = new List<TNode>();
            this.TotalCost = 0;
        }

        public Path(TNode start) : this()
        {
            this.TotalCost = 0;
            this.path.Add(start);
            this.LastStep = start;
        }

        public Path(Path<TNode> original) : this()
        {
            foreach (TNode node in original.path)
            {
                this.path.Add(node);
            }
            this.LastStep = original.LastStep;
            this.TotalCost = original.TotalCost;
        }

        public Path<TNode> NewPathAddedStep(TNode step, int cost)
        {
            var newPath = new Path<TNode>(this);
            newPath.TotalCost += cost;
            newPath.path.Add(step);
            newPath.LastStep = step;
            return newPath;
        }
    }
}
