/*
 * Runs iterator operations as coroutines that advance step after step until a shared time budget
 * for the current frame is used up, then wait one frame and reset the clock. Every started
 * operation is registered under a new key, and the budget is divided by the number registered
 * before it is checked. After each wait, ResetTime shrinks or grows the budget from the last
 * frame's length and drops entries whose runner object has been destroyed. When an operation
 * yields an IEnumerator, that enumerator runs on the operation's runner and the operation waits
 * for it to end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Common
{
    public class FrameRateKeeper
    {
        private const float AdditionalAllownedTime = 0.001f;

        private static Dictionary<int, MonoBehaviour> coroutineRunners = new Dictionary<int, MonoBehaviour>();
        private static int index = int.MinValue;

        private static float startTime;
        /// <summary>
        /// Seconds of work allowed per frame across all operations; ResetTime adjusts it and never
        /// lets it go below zero.
        /// </summary>
        private static float allowedTotalTime = 0.002f;

        /// <summary>
        /// When true, CheckTimeLeft always passes, so operations never wait for the next frame.
        /// </summary>
        public static bool forceSync = false;

        public static int OperationCount => coroutineRunners.Count;
        public static float TargetDeltaTime => 1.0f / Application.targetFrameRate;

        public static void StartOperation(IEnumerator operation, MonoBehaviour coroutineRunner = null)
        {
            var coroutineRunner1 = coroutineRunner != null ? coroutineRunner : CoroutinePool.Instance;

            index++;

            var thisIndex = index;
            coroutineRunners.Add(thisIndex, coroutineRunner1);

            // The lambda removes this operation's key, so later budget checks no longer divide by
            // it.
            CoroutineRunner.Instance.SafeStartCoroutine(Execute(coroutineRunner1, operation), () => { coroutineRunners.Remove(thisIndex); });
        }

        private static IEnumerator Execute(MonoBehaviour mb, IEnumerator operation)
        {
            while (operation.MoveNext())
            {
                if (!CheckTimeLeft())
                {
                    yield return null;
                    ResetTime();
                }

                if (operation.Current == null)
                {
                    continue;
                }

                if (operation.Current is IEnumerator)
                {
                    yield return mb.StartCoroutine(Execute(mb, (IEnumerator) operation.Current));
                }
            }
        }

        private static void ResetTime()
        {
            startTime = Time.realtimeSinceStartup;
            if (Application.targetFrameRate <= 0)
            {
                // Without a target frame rate there is nothing to compare against, so the budget
                // stays as it is.
            }
            else if (Time.deltaTime > TargetDeltaTime)
            {
                // Example: a target of 60 fps gives about 0.0167 s per frame; a 0.0200 s frame
                // overshoots by 0.0033 s, so the budget drops by 0.0067 s, and a 0.002 s budget is
                // then clamped to 0 below.
                allowedTotalTime -= (Time.deltaTime - TargetDeltaTime)*2;
            }
            else
            {
                allowedTotalTime += AdditionalAllownedTime;
            }

            allowedTotalTime = Mathf.Max(allowedTotalTime, 0);

            // The keys are copied first because removing from the dictionary while enumerating it
            // would throw.
            foreach (var deadRunnerIndex in new List<int>(coroutineRunners.Keys))
            {
                if (coroutineRunners[deadRunnerIndex] != null)
                {
                    continue;
                }

                coroutineRunners.Remove(deadRunnerIndex);
            }
        }

        private static bool CheckTimeLeft()
        {
            // startTime is shared, so this measures time since the last reset by any operation;
            // with a 0.002 s budget and four operations, the check fails once 0.0005 s have
            // passed.
            return forceSync || Time.realtimeSinceStartup - startTime < allowedTotalTime/OperationCount;
        }
    }
}
