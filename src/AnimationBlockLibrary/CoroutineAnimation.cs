/*
 * Runs a Unity coroutine on the given MonoBehaviour as an animation step. An outer wrapper
 * coroutine tracks executing and invokes the completion callback when the inner coroutine ends,
 * unless Stop was called meanwhile.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AnimationBlockLibrary
{
    /// <summary>
    /// Animation block based on unity coroutine.  The animation completes when the coroutine finishes.
    /// </summary>
    public class CoroutineAnimation : AnimationBlock
    {
        private MonoBehaviour executor;
        private IEnumerator animation;
        private bool stopped;

        public CoroutineAnimation(MonoBehaviour executor, IEnumerator animation)
        {
            this.executor = executor;
            this.animation = animation;
        }

        public override void Execute(Action callback = null)
        {
            // Once stopped, Execute does nothing, and a null executor also starts nothing.
            if (stopped)
            {
                return;
            }
            if (executor != null)
            {
                executor.StartCoroutine(Exec(callback));
            }
        }

        IEnumerator Exec(Action callback)
        {
            executing = true;
            
            // Yielding the nested StartCoroutine makes the wrapper wait until the inner coroutine
            // has finished.
            yield return executor.StartCoroutine(animation);

            executing = false;

            if (!stopped)
            {
                callback.SafeCall();
            }
        }

        /// <summary>
        /// Stop only suppresses the callback and later runs; a coroutine already started keeps
        /// running.
        /// </summary>
        public override void Stop()
        {
            stopped = true;
        }
    }
}
