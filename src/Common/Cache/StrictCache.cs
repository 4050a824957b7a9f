/*
 * Refresh variant in which only the most recently started fetch applies its result. Each call
 * stamps its start ticks, and a call whose response arrives after a newer call began waits in
 * WaitSync for that newer call instead. It uses a local flag named needWaitSync, so the inherited
 * NeedWaitSync setting is not read here.
 */
using System;
using System.Collections;
using Belretec.Common.UI;
using Elrezo;
using Elrezo.Concurrent;

namespace Belretec.Common.Cache
{
	public abstract class StrictCache<TCache, TInfo> : BaseCache<TCache, TInfo>
		where TCache : BaseCache<TCache, TInfo>, new()
		where TInfo : class
    {
        private long lastAPICallTicks;
        private long completedAPICallTicks;
        private object lockObject = new object();

        protected StrictCache() : base() { }

        public override IEnumerator ForceUpdateCache(Action<TInfo> callback)
        {
            UnityEngine.Debug.Log("update cache of " + typeof(TCache));

            isSynchronized = false;
            bool needWaitSync = false;

                var future = GetAPI();

            long thisAPICallTicks;
            lock (lockObject) {
                thisAPICallTicks = lastAPICallTicks = DateTime.Now.Ticks;
            }

            yield return
                CoroutineRunner.Instance.SafeStartCoroutine(
                    future.CoComplete(result =>
                    {
                        lock (lockObject) {
                            // Only the latest call records completion. With call A at tick 100 and
                            // call B at tick 200, A's response leaves completedAPICallTicks alone,
                            // succeeds with needWaitSync true and waits. B's response then records
                            // 200, stores its data and sets isSynchronized, and A's wait ends by
                            // handing B's info to A's callback.
                            if (lastAPICallTicks == thisAPICallTicks) {
                                completedAPICallTicks = thisAPICallTicks;
                            }
                        }
                        if (result.Success)
                        {
                            lock (lockObject) {
                                needWaitSync = lastAPICallTicks != thisAPICallTicks;
                            }

                            if (!needWaitSync) {
                                info = result.Result;
                                isSynchronized = true;
                                UpdateExpiredTime(DateTime.Now);
                                AfterUpdate();
                                callback.SafeCall(result.Result);
                            }
                        }
                    })
                );

            if (needWaitSync) {
                yield return CoroutineRunner.Instance.SafeStartCoroutine(WaitSync(callback));
            }
        }

        /// <summary>
        /// Ends when data is synchronized or the latest call has completed; the callback fires only
        /// in the first case, so a failed latest call gives waiting callers nothing.
        /// </summary>
        private IEnumerator WaitSync(Action<TInfo> callback) {
            while (!isSynchronized && completedAPICallTicks != lastAPICallTicks)
            {
                yield return null;
            }
            if (isSynchronized) {
                callback(info);
            }
        }
    }
}
