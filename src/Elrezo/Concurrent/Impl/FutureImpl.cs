/*
 * A future completed once from any thread, with its result and waiting callbacks guarded by one
 * lock. Complete stores the result, takes the callback list and wakes threads blocked in Wait,
 * then runs the callbacks outside the lock. Map, FlatMap, Recover, Join and Select each return a
 * new FutureImpl that a callback on this one completes. CoComplete polls Done once per frame for
 * coroutine use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Elrezo.Concurrent.Impl
{
	/// <summary>
	/// A future that is completed once, by SetResult or SetError, from any thread. Callbacks
	/// registered before completion run on the completing thread; those registered after run at
	/// once on the caller's thread.
	/// </summary>
	public class FutureImpl<T> : FutureCall<T>
	{
		/// <summary>
		/// Guards result and callbacks, and is the monitor Wait blocks on and Complete pulses.
		/// </summary>
		readonly object sync = new object();
		Result<T> result;
		/// <summary>
		/// Set to null at completion; OnComplete checks result under the lock first, so nothing is
		/// added after that.
		/// </summary>
		List<Action<Result<T>>> callbacks = new List<Action<Result<T>>>();

		public bool Done
		{
			// Read without the lock; a single reference read, so it sees either null or the final
			// result.
			get { return result != null; }
		}

		public T Result
		{
			get
			{
				var r = result;
				return r == null ? default(T) : r.Result;
			}
		}

		object Result.Result
		{
			get { return Result; }
		}

		public Exception Error
		{
			get
			{
				var r = result;
				return r == null ? null : r.Error;
			}
		}

		public bool Success
		{
			get
			{
				var r = result;
				return r != null && r.Success;
			}
		}

		public bool HasError
		{
			get
			{
				var r = result;
				return r != null && r.HasError;
			}
		}

		public void SetResult(T v)
		{
			Complete(new SuccessResult<T>(v));
		}

		public void SetError(Exception e)
		{
			Complete(new ErrorResult<T>(e));
		}

		void Complete(Result<T> r)
		{
			List<Action<Result<T>>> toCall;
			lock (sync)
			{
				// A second completion throws, so SetResult and SetError may each be called once in
				// total.
				if (result != null)
				{
					throw new NotAllowedOperationException("This future is already completed");
				}
				result = r;
				toCall = callbacks;
				callbacks = null;
				// Wakes every thread in Wait before the callbacks run.
				Monitor.PulseAll(sync);
			}
			// Callbacks run after the lock is released, so a callback that blocks or registers
			// more callbacks does not hold the lock.
			foreach (var callback in toCall)
			{
				Invoke(callback, r);
			}
		}

		static void Invoke(Action<Result<T>> callback, Result<T> r)
		{
			try
			{
				callback(r);
			}
			catch (Exception e)
			{
				// A failing callback is written to standard error so the remaining callbacks still
				// run and the completer sees no exception.
				Console.Error.WriteLine("Exception in a future callback: " + e);
			}
		}

		public void OnComplete(Action<Result<T>> callback)
		{
			Result<T> r;
			lock (sync)
			{
				r = result;
				if (r == null)
				{
					callbacks.Add(callback);
					return;
				}
			}
			// Already completed: the callback runs at once, on the caller's thread.
			Invoke(callback, r);
		}

		public void OnComplete(Action<Result> callback)
		{
			OnComplete((Result<T> r) => callback(r));
		}

		public void OnSuccess(Action<T> callback)
		{
			OnComplete((Result<T> r) => {
				if (r.Success)
				{
					callback(r.Result);
				}
			});
		}

		public void OnSuccess(Action<object> callback)
		{
			OnSuccess((T v) => callback(v));
		}

		public void OnError(Action<Exception> callback)
		{
			OnComplete((Result<T> r) => {
				if (r.HasError)
				{
					callback(r.Error);
				}
			});
		}

		public Future<T> Wait()
		{
			lock (sync)
			{
				while (result == null)
				{
					Monitor.Wait(sync);
				}
			}
			return this;
		}

		public Future<T> Wait(float timeoutSec)
		{
			var watch = Stopwatch.StartNew();
			var limit = TimeSpan.FromSeconds(timeoutSec);
			lock (sync)
			{
				while (result == null)
				{
					// The remaining time is recomputed after each wake: with 2 seconds and a wake
					// at 0.5, it waits at most 1.5 more. It returns even when not done, so callers
					// check Done.
					var left = limit - watch.Elapsed;
					if (left <= TimeSpan.Zero)
					{
						break;
					}
					Monitor.Wait(sync, left);
				}
			}
			return this;
		}

		public T Get()
		{
			Wait();
			return GetDone();
		}

		public T Get(float timeoutSec)
		{
			Wait(timeoutSec);
			if (!Done)
			{
				throw new TimeoutException("The future did not complete in " + timeoutSec + " seconds");
			}
			return GetDone();
		}

		T GetDone()
		{
			if (HasError)
			{
				// An error result is thrown to the caller of Get.
				throw Error;
			}
			return Result;
		}

		object Future.Get()
		{
			return Get();
		}

		object Future.Get(float timeoutSec)
		{
			return Get(timeoutSec);
		}

		Future Future.Wait()
		{
			return Wait();
		}

		Future Future.Wait(float timeoutSec)
		{
			return Wait(timeoutSec);
		}

		public Future<To> Map<To>(MapFunc<T, To> mapFunc)
		{
			var mapped = new FutureImpl<To>();
			OnComplete((Result<T> r) => {
				if (r.HasError)
				{
					mapped.SetError(r.Error);
					return;
				}
				To v;
				try
				{
					// An exception from mapFunc becomes the mapped future's error; an error of
					// this future passes through unmapped.
					v = mapFunc(r.Result);
				}
				catch (Exception e)
				{
					mapped.SetError(e);
					return;
				}
				mapped.SetResult(v);
			});
			return mapped;
		}

		public Future<To> FlatMap<To>(MapFunc<T, Future<To>> flatMapFunc)
		{
			var mapped = new FutureImpl<To>();
			OnComplete((Result<T> r) => {
				if (r.HasError)
				{
					mapped.SetError(r.Error);
					return;
				}
				Future<To> next;
				try
				{
					next = flatMapFunc(r.Result);
				}
				catch (Exception e)
				{
					mapped.SetError(e);
					return;
				}
				// The outer future finishes with exactly the inner future's result, error
				// included.
				next.OnComplete((Result<To> r2) => mapped.Complete(r2));
			});
			return mapped;
		}

		public RestrictedFuture<To> CoFlatMap<To>(MapFunc<T, Future<To>> flatMapFunc)
		{
			// Nothing runs until the returned future's CoComplete is driven as a coroutine.
			return new CoFlatMapFuture<T, To>(this, flatMapFunc);
		}

		public Future<T> Recover(MapFunc<Exception, T> recoverFunc)
		{
			var recovered = new FutureImpl<T>();
			OnComplete((Result<T> r) => {
				// A success passes through; only an error goes to recoverFunc.
				if (r.Success)
				{
					recovered.SetResult(r.Result);
					return;
				}
				T v;
				try
				{
					v = recoverFunc(r.Error);
				}
				catch (Exception e)
				{
					recovered.SetError(e);
					return;
				}
				recovered.SetResult(v);
			});
			return recovered;
		}

		/// <summary>
		/// Completes when both futures are done: with both values, with the one error, or with a
		/// MultiException holding both errors.
		/// </summary>
		public Future<Tuple2<T, T2>> Join<T2>(Future<T2> future)
		{
			var joined = new FutureImpl<Tuple2<T, T2>>();
			// The second registration happens only once this future is done, so the body runs once
			// both are, on the thread that finished last.
			OnComplete((Result<T> r1) => future.OnComplete((Result<T2> r2) => {
				if (r1.HasError && r2.HasError)
				{
					joined.SetError(new MultiException(r1.Error, r2.Error));
				}
				else if (r1.HasError)
				{
					joined.SetError(r1.Error);
				}
				else if (r2.HasError)
				{
					joined.SetError(r2.Error);
				}
				else
				{
					joined.SetResult(Tuples.Tuple(r1.Result, r2.Result));
				}
			}));
			return joined;
		}

		/// <summary>
		/// Completes as the first of the two futures completes.
		/// </summary>
		public Future<T> Select(Future<T> future)
		{
			var selected = new FutureImpl<T>();
			// The same callback is on both futures, and TryComplete ignores whichever result
			// arrives second.
			Action<Result<T>> first = (Result<T> r) => selected.TryComplete(r);
			OnComplete(first);
			future.OnComplete(first);
			return selected;
		}

		void TryComplete(Result<T> r)
		{
			// A fast path; two results can still pass this check together, and the later Complete
			// then throws and is caught below.
			lock (sync)
			{
				if (result != null)
				{
					return;
				}
			}
			try
			{
				Complete(r);
			}
			catch (NotAllowedOperationException)
			{
				// the other future completed first
			}
		}

		public IEnumerator CoComplete(Action<Result<T>> callback)
		{
			while (!Done)
			{
				yield return null;
			}
			// Runs on the coroutine's thread, the frame after Done becomes true or at once if it
			// already is.
			callback(result);
		}

		/// <summary>
		/// Hands on a TimeoutException as the result if the future is not done in timeoutSec.
		/// </summary>
		public IEnumerator CoComplete(float timeoutSec, Action<Result<T>> callback)
		{
			var watch = Stopwatch.StartNew();
			while (!Done)
			{
				// Measured in real elapsed time with a Stopwatch, not game time, and checked once
				// per frame.
				if (watch.Elapsed.TotalSeconds >= timeoutSec)
				{
					callback(new ErrorResult<T>(new TimeoutException("The future did not complete in " + timeoutSec + " seconds")));
					yield break;
				}
				yield return null;
			}
			callback(result);
		}

		IEnumerator Future.CoComplete(Action<Result> callback)
		{
			// Adapts the untyped interface to the typed coroutine.
			return CoComplete((Result<T> r) => callback(r));
		}

		IEnumerator Future.CoComplete(float timeoutSec, Action<Result> callback)
		{
			return CoComplete(timeoutSec, (Result<T> r) => callback(r));
		}
	}
}
