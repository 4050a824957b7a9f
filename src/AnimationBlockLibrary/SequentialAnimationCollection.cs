using System;

namespace AnimationBlockLibrary
{
    /// <summary>
    /// All of the contained animations will be execute in serial order.  The next animation will not begin until after the previous one has successfully completed.
    /// </summary>
    public class SequentialAnimationCollection : AnimationCollection
    {
        protected int currentIndex;
        protected CallbackWrapper callbackWrapper;

        protected delegate Action CallbackWrapper(Action callback);

        public SequentialAnimationCollection()
            : base()
        {
            // Each child gets a fresh wrapper around the outer callback; invoking it advances to
            // the next child or, past the end, finishes. Synchronous children recurse here,
            // deepening the stack.
            callbackWrapper = (callback) =>
                {
                    return () =>
					{
						currentIndex++;

						if (currentIndex < requests.Count) 
						{
							requests[currentIndex].Execute(callbackWrapper(callback));
							
						} 
						else 
						{
							executing = false;
							callback.SafeCall();
						}
					};
                };
        }

        /// <summary>
        /// Begin execution of animation sequence.
        /// </summary>
        public override void Execute(Action callback = null)
        {
            // if there are no animations on this block return right away
            if (requests.Empty())
            {
                callback.SafeCall();
                return;
            }

            executing = true;
            currentIndex = -1; // start with negative 1 so next index is 0
            // Invoking the wrapper directly starts index 0 the same way a child's completion
            // would.
            callbackWrapper(callback)();
        }
    }
}
