using System;
using System.Collections;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle
{
    public static class BattleMonoBehaviourExtensions
    {
        /// <summary>
        /// An animation that ends on the next frame, run as a coroutine of executor.
        /// </summary>
        public static AnimationBlock WaitForNextFrame(this MonoBehaviour executor)
        {
            return new CoroutineAnimation(executor, WaitOneFrame());
        }

        private static IEnumerator WaitOneFrame()
        {
            yield return null;
        }

        /// <summary>
        /// An animation that ends on the first frame where condition holds, run as a coroutine of
        /// executor.
        /// </summary>
        public static AnimationBlock WaitForCondition(this MonoBehaviour executor, Func<bool> condition)
        {
            return new CoroutineAnimation(executor, WaitUntilCondition(condition));
        }

        private static IEnumerator WaitUntilCondition(Func<bool> condition)
        {
            while (!condition())
                yield return null;
        }
    }
}
