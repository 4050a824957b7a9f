/*
 * Base type for animation steps. Execute runs a step and later invokes an optional completion
 * callback. EmptyAnimation builds a new step on each access that completes immediately.
 */
using System;
using UnityEngine;

namespace AnimationBlockLibrary
{
    public abstract class AnimationBlock
    {
        protected bool executing;
        public bool Executing { get { return executing; } }

        public abstract void Execute(Action callback = null);
        public abstract void Stop();

        public static AnimationBlock EmptyAnimation
        {
            get 
            { 
                return new SingleAnimation(callback => callback());
            }
        }
    }
}
