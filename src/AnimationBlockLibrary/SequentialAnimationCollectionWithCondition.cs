/*
 * A sequence that checks exitCondition before each step, including the first. When the condition
 * returns true, the remaining children are skipped and the callback fires.
 */
using System;

namespace AnimationBlockLibrary
{
    public class SequentialAnimationCollectionWithCondition: SequentialAnimationCollection
    {
        public SequentialAnimationCollectionWithCondition(Func<bool> exitCondition)
            : base()
        {
            callbackWrapper = (callback) =>
                {
                    return () =>
                        {
                            currentIndex++;

                            // A null condition never exits early. For example, with three children
                            // and a condition that becomes true after child 0 completes, the index
                            // rises to 1, the check fails, and children 1 and 2 are skipped.
                            if (exitCondition == null || !exitCondition())
                            {
                                if (currentIndex < requests.Count)
                                {
                                    requests[currentIndex].Execute(callbackWrapper(callback));
                                    return;
                                }
                            }

                            executing = false;
                            callback.SafeCall();
                        };
                };
        }
    }
}
