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

        /// <summary>
        /// Destroys every component of type T on the object.
        /// </summary>
        public static void RemoveComponents<T>(this GameObject gameObject) where T : Component
        {
            foreach (var component in gameObject.GetComponents<T>())
                UnityEngine.Object.Destroy(component);
        }

        public static void RemoveComponents<T>(this Component component) where T : Component
        {
            component.gameObject.RemoveComponents<T>();
        }
    }
}
