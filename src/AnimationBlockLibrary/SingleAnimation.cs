/*
 * Wraps a delegate as one animation step. The delegate receives a completion action; calling that
 * action clears executing and forwards to the caller's callback unless Stop has run.
 */
using System;

namespace AnimationBlockLibrary
{
    public class SingleAnimation : AnimationBlock
    {
        private Action<Action> containedAnimation;
        private bool stopped;

        /// <summary>
        /// Adapts a plain action to the callback form, completing synchronously right after the
        /// action returns.
        /// </summary>
        public SingleAnimation(Action animation)
            : this(callback =>
                   {
                       animation();
                       callback();
                   })
        {
        }

        /// <summary>
        /// Constructor for SingleAnimation
        /// </summary>
        /// <param name="animation">Action to be executed</param>
        public SingleAnimation(Action<Action> animation)
        {
            this.containedAnimation = animation;
        }

        /// <summary>
        /// Execute action defined in constructor.
        /// </summary>
        /// <param name="callback">Action executed upon completion of delegate.</param>
        public override void Execute(Action callback = null)
        {
            // Stopping is permanent: later Execute calls return without running the delegate or
            // the callback.
            if (stopped)
            {
                return;
            }

            executing = true;

            // executing stays true until the delegate invokes the completion action, which may
            // happen after Execute returns.
            containedAnimation(delegate
                                {
                                    executing = false;
                                    if (!stopped)
                                    {
                                        callback.SafeCall();
                                    }
                                });
        }

        public override void Stop()
        {
            stopped = true;
        }
    }
}
