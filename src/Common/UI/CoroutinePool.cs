/*
 * A singleton MonoBehaviour that hosts every coroutine scheduled through it. It adds helpers for
 * delayed actions, next-frame actions and end-of-frame actions, and for groups of routines run in
 * parallel or in sequence. Routines started via SafeStartCoroutine are wrapped so that an optional
 * callback runs after the routine finishes. Nested routines are started on this same component, so
 * destroying or deactivating its GameObject stops them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Common.UI
{
    public class CoroutinePool : IndependentSingletonMonoBehaviour<CoroutinePool>, IAutoCreate
    {
        public CoroutinePool(){}

        /// <summary>
        /// The wrapper yields the routine itself, so the callback runs only after the routine and
        /// any routines it yields have finished. A null callback is tolerated through SafeCall.
        /// </summary>
        public Coroutine SafeStartCoroutine(IEnumerator routine, Action callback = null)
        {
            return this.StartCoroutine(DoCallbackAfterEndOfRoutine(routine, callback));
        }

        /// <summary>
        /// A null action returns null and does nothing. When seconds is 0 or less, the action runs
        /// synchronously and null is returned, so the caller has no coroutine to stop.
        /// </summary>
        public Coroutine SafeDoAfterSeconds(float seconds, Action action)
        {
            if (action == null)
            {
                return null;
            }

            if (seconds <= 0)
            {
                action();
                return null;
            }

            return this.SafeStartCoroutine(DoAfterSecondsCoroutine(seconds, action));
        }

        public Coroutine SafeDoOnNextFrame(Action action)
        {
            return this.SafeStartCoroutine(DoOnNextFrameCoroutine(action));
        }

        public Coroutine SafeDoOnNextFrame(IEnumerator routine, Action callback = null)
        {
            return this.SafeStartCoroutine(DoOnNextFrameCoroutine(routine, callback));
        }

        /// <summary>
        /// This helper starts the routine directly, without the callback wrapper that the other
        /// helpers use.
        /// </summary>
        public Coroutine SafeDoAfterEndOfFrame(Action action)
        {
            return this.StartCoroutine(DoAfterEndOfFrameCoroutine(action));
        }

        public virtual void SafeStopCoroutine(IEnumerator routine)
        {
            this.StopCoroutine(routine);
        }

        public virtual void SafeStopCoroutine(Coroutine coroutine)
        {
            this.StopCoroutine(coroutine);
        }

        private IEnumerator DoAfterSecondsCoroutine(float seconds, Action action)
        {
            // WaitForSeconds uses scaled game time. For example, with Time.timeScale at 0.5, a
            // delay of 2 seconds takes about 4 real seconds.
            yield return new WaitForSeconds(seconds);
            // This calls the action directly rather than through SafeCall, which relies on
            // SafeDoAfterSeconds having already rejected a null action.
            action();
        }

        private IEnumerator DoOnNextFrameCoroutine(Action action)
        {
            yield return null;
            action.SafeCall();
        }

        private IEnumerator DoOnNextFrameCoroutine(IEnumerator routine, Action callback=null)
        {
            yield return null;
            // The routine starts one frame later, and this outer coroutine completes only when the
            // routine and its callback are done.
            yield return this.SafeStartCoroutine(routine, callback);
        }

        private IEnumerator DoAfterEndOfFrameCoroutine(Action action)
        {
            yield return new WaitForEndOfFrame();
            action.SafeCall();
        }

        private IEnumerator DoCallbackAfterEndOfRoutine(IEnumerator routine, Action callback)
        {
            yield return routine;
            callback.SafeCall();
        }

        /// <summary>
        /// routines, 完了は、 routines の全てが完了した時点
        /// routines が空の場合は、フレームをまたがずに Callback が呼ばれるので注意
        /// </summary>
        public Coroutine SafeStartCoroutinesParallel(List<IEnumerator> routines, Action callback = null)
        {
            return this.SafeStartCoroutine(DoCoroutinesParallel(routines, callback));
        }

        /// <summary>
        /// Every routine is started before any waiting, so they run concurrently. The loop then
        /// waits for each in list order, so the callback fires after the last one to finish.
        /// </summary>
        private IEnumerator DoCoroutinesParallel(List<IEnumerator> routines, Action callback = null)
        {
            var coroutines = new List<Coroutine>();
            for (int i = 0; i < routines.Count; i++)
            {
                var coroutine = this.SafeStartCoroutine(routines[i]);
                coroutines.Add(coroutine);
            }

            for (int i = 0; i < coroutines.Count; i++)
            {
                yield return coroutines[i];
            }

            callback.SafeCall();
        }

        /// <summary>
        /// routines を前から順番に実施、全体の完了は、routines の末尾の時点
        /// routines が空の場合は、フレームをまたがずに Callback が呼ばれるので注意
        /// </summary>
        public Coroutine SafeStartCoroutinesSequential(List<IEnumerator> routines, Action callback = null)
        {
            return this.SafeStartCoroutine(DoCoroutinesSequential(routines, callback));
        }

        private IEnumerator DoCoroutinesSequential(List<IEnumerator> routines, Action callback = null)
        {
            // Each yield waits for the previous routine to complete before the next one starts.
            // For example, with routines A and B, B begins only after A ends.
            for (int i = 0; i < routines.Count; i++)
            {
                yield return this.SafeStartCoroutine(routines[i]);
            }

            callback.SafeCall();
        }
    }
}
