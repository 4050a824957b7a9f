using System;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Belretec.Common.UI;

namespace Belretec.Network
{
	public static class FutureExtension
	{
		/// <summary>
		/// Waits for the future on the CoroutineRunner, so the callbacks run on the main thread even
		/// when nobody starts a coroutine for it. The returned future completes after the callback.
		/// </summary>
		public static Future<T> CoCompleteWithCoroutineRunner<T>(this Future<T> future, Action<T> onSuccess, Action<Exception> onError)
		{
			var ret = FutureFactory.NewFuture<T>();
			CoroutineRunner.Instance.SafeStartCoroutine(future.CoComplete((Result<T> r) =>
			{
				if (r.Success)
				{
					if (onSuccess != null)
					{
						onSuccess(r.Result);
					}
					ret.SetResult(r.Result);
				}
				else
				{
					if (onError != null)
					{
						onError(r.Error);
					}
					ret.SetError(r.Error);
				}
			}));
			return ret;
		}
	}
}
