/*
 * Starts every child block at once and counts down their completions, invoking the callback when
 * the last child reports back.
 */
using System.Collections.Generic;

namespace AnimationBlockLibrary
{
    /// <summary>
    /// All contained animations will execute in parallel.
    /// </summary>
    public class ParallelAnimationCollection : AnimationCollection
    {
        private int count;

        public ParallelAnimationCollection()
            : base()
        {
        }

        public ParallelAnimationCollection(List<AnimationBlock> animations)
        {
            // The passed list itself becomes the child list, so later Add calls on this collection
            // also change that list.
            this.requests = animations;
        }

        public override void Execute(System.Action callback = null)
        {
            // if there are no animations on this block return right away
            if (requests.Empty())
            {
                // With no children the callback fires immediately and executing is never set.
                callback.SafeCall();
                return;
            }

            executing = true;
            // count is set before any child starts, so a child that completes synchronously still
            // counts down from the full total. For example, three children go 3, 2, 1, 0, and the
            // callback fires at 0.
            count = requests.Count;
            for (var index = 0; index < requests.Count; index++)
            {
                requests[index].Execute(delegate
                {
                    count--;
                    if (count == 0)
                    {
                        executing = false;
                        callback.SafeCall();
                    }
                });
            }
        }
    }
}
