/*
 * Shared base for blocks that hold an ordered list of child blocks. Plain actions and
 * callback-style delegates are wrapped in SingleAnimation, and the list can only change while the
 * collection is not executing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AnimationBlockLibrary
{
    public abstract class AnimationCollection : AnimationBlock
    {
        protected List<AnimationBlock> requests = new List<AnimationBlock>();

        public void Add(System.Action a)
        {
            Add(new SingleAnimation(a));
        }

        public void Add(System.Action<System.Action> d)
        {
            Add(new SingleAnimation(d));
        }

        public void Add(AnimationBlock r)
        {
            // A change during execution is refused with a logged error, so a running pass never
            // sees its list altered.
            if (executing)
            {
                Debug.LogError("Cannot add to already executing animation block!");
                return;
            }
            requests.Add(r);
        }

        public void Clear()
        {
            if (executing)
            {
                Debug.LogError("Cannot clean already executing animation block!");
                return;
            }
            requests.Clear();
        }

        /// <summary>
        /// Forwards Stop to every child and clears the executing flag, but keeps the children in
        /// the list.
        /// </summary>
        public override void Stop()
        {
            foreach (var r in requests)
            {
                r.Stop();
            }
            executing = false;
        }
    }
}
