using System;
using System.Collections;

namespace Elrezo.Concurrent.Impl
{
	/// <summary>
	/// CoFlatMap's result: its coroutine waits for the base future, calls the map function there,
	/// waits for the future it returns and hands that result to the callback.
	/// </summary>
	public class CoFlatMapFuture<T, To> : RestrictedFuture<To>
	{
		Future<T> baseFuture;
		MapFunc<T, Future<To>> flatMapFunc;

		public CoFlatMapFuture(Future<T> baseFuture, MapFunc<T, Future<To>> flatMapFunc)
		{
			this.baseFuture = baseFuture;
			this.flatMapFunc = flatMapFunc;
		}

		public IEnumerator CoComplete(Action<Result<To>> callback)
		{
			while (!baseFuture.Done)
			{
				yield return null;
			}
			if (baseFuture.HasError)
			{
				callback(new ErrorResult<To>(baseFuture.Error));
				yield break;
			}
			Future<To> next;
			try
			{
				next = flatMapFunc(baseFuture.Result);
			}
			catch (Exception e)
			{
				next = null;
				callback(new ErrorResult<To>(e));
			}
			if (next != null)
			{
				yield return next.CoComplete(callback);
			}
		}
	}
}
