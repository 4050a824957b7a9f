/*
 * Shows a total push value as rows of icons in which each row has a cost per icon, like coin
 * denominations. SetCount adds one unit at a time to the first row, then checks every row in turn
 * for a carry into the next one. On a carry, the next row's new icon is the target the absorbed
 * icons fly to. Totals are read from the rows' logical counts, so they already include blocks that
 * were built but not yet played.
 */
using System.Collections.Generic;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle
{
    public class PushPowerIconContainerSet : MonoBehaviour
    {
        [System.Serializable]
        public class ContainerInfo
        {
            public PushPowerIconContainer Container;
            /// <summary>
            /// The value one icon in this row stands for.
            /// </summary>
            public int Cost;
        }

        [SerializeField]
        List<ContainerInfo> containers;

        public void Reset()
        {
            foreach (var c in containers)
            {
                c.Container.Reset();
            }
        }

        /// <summary>
        /// With costs 1 and 5 and counts 2 and 1, the total is 7.
        /// </summary>
        int CurrentCount()
        {
            var count = 0;
            foreach (var c in containers)
            {
                count += c.Cost * c.Container.Count;
            }
            return count;
        }

        public AnimationBlock SetCount(int count)
        {
            var sequential = new SequentialAnimationCollection();
            // Only grows the total; a lower target adds nothing and removes nothing. Each
            // increment counts as one unit, so going from 3 to 7 builds four increments that play
            // one after another.
            for (int cur = CurrentCount(); cur < count; ++cur)
            {
                sequential.Add(Increment());
            }
            return sequential;
        }

        AnimationBlock Increment()
        {
            var sequential = new SequentialAnimationCollection();
            sequential.Add(containers[0].Container.Increment());
            // Rows are checked in order, so a carry into row 1 can cause a carry into row 2 in the
            // same increment.
            for (int i = 0; i < containers.Count - 1; ++i)
            {
                // The row carries once its icons are worth the next row's Cost, so each
                // row's Cost must be a multiple of the one before it. With costs 1 and 5, the
                // fifth unit icon empties row 0 into one icon of row 1.
                if (containers[i].Container.Count * containers[i].Cost >= containers[i + 1].Cost)
                {
                    var parallel = new ParallelAnimationCollection();
                    sequential.Add(parallel);
                    Transform added = null;
                    // The new icon and the absorption run in parallel, and the absorbed icons fly
                    // to the new icon's transform.
                    parallel.Add(containers[i + 1].Container.Increment(out added));
                    parallel.Add(containers[i].Container.SetCount(0, added));
                }
            }

            return sequential;
        }

        /// <summary>
        /// Hides every row at the same time.
        /// </summary>
        public AnimationBlock Disappear()
        {
            var parallel = new ParallelAnimationCollection();
            foreach (var c in containers)
            {
                parallel.Add(c.Container.Disappear());
            }
            return parallel;
        }

        public AnimationBlock Judge(int selfMinusOpponent)
        {
            var parallel = new ParallelAnimationCollection();
            foreach (var c in containers)
            {
                parallel.Add(c.Container.Judge(selfMinusOpponent));
            }
            return parallel;
        }

    }
}
