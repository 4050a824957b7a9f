/*
 * Wraps a FutureCall<T> and relays its outcome into a private innerFuture that coroutine callers
 * wait on. Most members forward straight to wrappedFuture, so Done, Result and the callback
 * methods reflect the wrapped future, not innerFuture. CoComplete starts the wrapped future's own
 * completion coroutine on CoroutineRunner with FutureCallback as its callback, then returns a
 * coroutine that waits on innerFuture. FutureCallback settles innerFuture once. A TimeoutException
 * also marks the wrapped future as failed and invokes onTimeOut. A default timeout of 30 seconds
 * is used when the caller gives none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Belretec.Common.UI;

using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;

using UnityEngine;

namespace Belretec.Network
{
    public class TimeOutFutureOld<T> : Future<T>, Result<T>, FutureCall<T>, Future, Result
    {
        #region 定数
        private const float DefaultTimeoutSec = 30f;
        #endregion

        #region インスタンス変数

        private         FutureCall<T>          innerFuture;
        private         FutureCall<T>          wrappedFuture;
        private readonly Func<Option<Future<T>>> onTimeOut;

        #endregion 
	 
        #region コンストラクタ
        /// <summary>
        /// innerFuture starts unset and is only completed through FutureCallback, so it stays
        /// pending until a CoComplete call has started the wrapped coroutine.
        /// </summary>
        public TimeOutFutureOld(FutureCall<T> future, Func<Option<Future<T>>> onTimeOut)
        {
            this.wrappedFuture = future;
            this.onTimeOut = onTimeOut;
            this.innerFuture = FutureFactory.NewFuture<T>();
        }

        #endregion

        #region Result実装
        object Result.Result => wrappedFuture.Result;

        #endregion
	 
        #region Future実装
        bool Future.Done => wrappedFuture.Done;

        object Future.Get()
        {
            return wrappedFuture.Get();
        }

        object Future.Get(float timeoutSec)
        {
            return wrappedFuture.Get(timeoutSec);
        }

        Future Future.Wait()
        {
            return wrappedFuture.Wait();
        }

        Future Future.Wait(float timeoutSec)
        {
            return wrappedFuture.Wait(timeoutSec);
        }

        void Future.OnComplete(Action<Result> callback)
        {
            ((Future) wrappedFuture).OnComplete(callback);
        }

        void Future.OnSuccess(Action<object> callback)
        {
            wrappedFuture.OnSuccess(callback);
        }

        void Future.OnError(Action<Exception> callback)
        {
            wrappedFuture.OnError(callback);
        }

        /// <summary>
        /// Both explicit non-generic CoComplete implementations use the same relay path as the
        /// typed ones.
        /// </summary>
        IEnumerator Future.CoComplete(Action<Result> callback)
        {
            return CoComplete(DefaultTimeoutSec, callback);
        }

        IEnumerator Future.CoComplete(float timeoutSec, Action<Result> callback)
        {
            return CoComplete(timeoutSec, callback);
        }

        #endregion
	
		#region FutureCall実装
		/// <summary>
		/// Completes only the wrapped future. innerFuture receives the value only through a running
		/// CoComplete coroutine.
		/// </summary>
		public void SetResult(T v)
	    {
		    wrappedFuture.SetResult(v);
	    }

		public void SetError(Exception e)
		{
		    wrappedFuture.SetError(e);
		}
	    #endregion
	 
		#region Future<T>実装
		public bool Done => wrappedFuture.Done;
	    public T Get() => wrappedFuture.Get();
        public T Get(float timeoutSec) => wrappedFuture.Get(timeoutSec);
	    public Future<T> Wait() => wrappedFuture.Wait();
        public Future<T> Wait(float timeoutSec) => wrappedFuture.Wait(timeoutSec);


	    public void OnComplete(Action<Result<T>> callback)
	    {
		    wrappedFuture.OnComplete(callback);
	    }

		public void OnSuccess(Action<T> callback)
	    {
		    wrappedFuture.OnSuccess(callback);
	    }

	    public void OnError(Action<Exception> callback)
	    {
		    wrappedFuture.OnError(callback);
	    }

	    public Future<To>        Map<To>(MapFunc<T, To> mapFunc)                       => wrappedFuture.Map(mapFunc);
        public RestrictedFuture<To> CoFlatMap<To>(MapFunc<T, Future<To>> flatMapFunc) => wrappedFuture.CoFlatMap(flatMapFunc);
        public Future<To>        FlatMap<To>(MapFunc<T, Future<To>> flatMapFunc)       => wrappedFuture.FlatMap(flatMapFunc); 
		public Future<T>         Recover(MapFunc<Exception, T> recoverFunc)            => wrappedFuture.Recover(recoverFunc);
        public Future<Tuple2<T, T2>> Join<T2>(Future<T2> future)                       => wrappedFuture.Join(future);
	    public Future<T>         Select(Future<T> future)                              => wrappedFuture.Select(future);
	    #endregion

		#region 値

		public T         Result  => wrappedFuture.Result;
		public Exception Error   => wrappedFuture.Error;
		public bool      Success => wrappedFuture.Success;
	    public bool      HasError  => wrappedFuture.HasError;

        #endregion

        #region コルーチン
        public IEnumerator CoComplete(Action<Result<T>> callback)
        {
            return CoComplete(DefaultTimeoutSec, callback);
        }



        /// <summary>
        /// Each call starts another wrapped coroutine. Because FutureCallback checks
        /// innerFuture.Done, only the first outcome to arrive is kept.
        /// </summary>
        public IEnumerator CoComplete(float timeoutSec, Action<Result<T>> callback)
        {
            // The pattern match makes the call bind to members of AutoRetryFuture<T> rather than
            // the interface.
            if (this.wrappedFuture is AutoRetryFuture<T> wra)
            {
                CoroutineRunner.Instance.SafeStartCoroutine(wra.CoComplete(timeoutSec, FutureCallback));
            }
            else
            {
                CoroutineRunner.Instance.SafeStartCoroutine(wrappedFuture.CoComplete(timeoutSec, FutureCallback));
            }

            // The caller waits on innerFuture, not on the wrapped future, so the result arrives
            // after FutureCallback has relayed it.
            return  innerFuture.CoComplete(callback);
        }

        IEnumerator CoComplete(float timeoutSec, Action<Result> callback)
        {
            if (this.wrappedFuture is AutoRetryFuture<T> wra)
            {
                CoroutineRunner.Instance.SafeStartCoroutine(wra.CoComplete(timeoutSec, FutureCallback));
            }
            else
            {
                CoroutineRunner.Instance.SafeStartCoroutine(wrappedFuture.CoComplete(timeoutSec, FutureCallback));
            }

            // The cast selects the non-generic Future.CoComplete, which takes the untyped Result
            // callback.
            return ((Future)innerFuture).CoComplete(callback);
        }

        #endregion


        #region メソッド
        /// <summary>
        /// Relays one outcome from the wrapped future into innerFuture. The Done checks keep a
        /// value or error from being set twice.
        /// </summary>
        private void FutureCallback(Result<T> r)
        {
            if (r.HasError)
            {
                // A timeout marks both futures as failed, then invokes onTimeOut through SafeCall;
                // any Option it returns is not used here.
                if (r.Error is TimeoutException)
                {
                    wrappedFuture.SetError(r.Error);
                    innerFuture.SetError(r.Error);
                    onTimeOut.SafeCall<Option<Future<T>>>(null);
                }

                // After the timeout branch innerFuture is already done, so this only applies to
                // other errors.
                if (!innerFuture.Done)
                {
                    innerFuture.SetError(r.Error);
                }
            }
            else if( !innerFuture.Done)
            {
                innerFuture.SetResult(r.Result);
            }
        }
       
        #endregion

    }
}
