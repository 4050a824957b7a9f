/*
 * Runs a function on a thread-pool thread and returns its future at once; the worker later
 * completes that future with the function's result, or with any exception it throws.
 */
using System;
using Elrezo.Concurrent.Impl;
using System.Threading;

namespace Elrezo.Concurrent.Factory
{
	public static class AsyncFactory
	{
		public static Future<T> Start<T>( Function0<T> function )
		{
			// create the result future
			var future0 = new FutureImpl<T>();
			// spawn the thread for computing the result
			ThreadPool.QueueUserWorkItem(WorkerMethod<T>, Tuples.Tuple<FutureImpl<T>, Function0<T>>(future0, function));
			return future0;
		}
		
		static void WorkerMethod<T>(object threadContext)
		{
			var tuple = (Tuple2<FutureImpl<T>, Function0<T>>)threadContext;
			try {
				var result = tuple.V2();
				tuple.V1.SetResult(result);
			} catch (Exception e) {
				tuple.V1.SetError(e);
			}
		}
	}
}
