/*
 * Wraps a base future so that a mapping step runs inside a scene coroutine on Unity's main thread,
 * and exposes the mapped outcome as a future of its own. The two simpler constructors adapt their
 * map and hand it to the constructor that maps a whole Result. That constructor creates an unset
 * inner future and starts a coroutine. The coroutine polls once per frame until the base future is
 * done, then until the future returned by the map is done, and then copies that future's result or
 * error into the inner future. Every Future and Result member delegates to the inner future, so
 * callers see nothing until the copy happens.
 */
using System;
using System.Collections;
using Belretec.Common.UI;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using UnityEngine;

namespace Belretec.Common
{
   public class MainThreadFuture<T, MapT> : Result<MapT>, Future<MapT>
   {
      private Future<T> baseFuture;
      /// <summary>
      /// Settable future that holds the mapped outcome. WaitBaseFuture sets it once, with either a
      /// result or an error, and every delegating member below reads it.
      /// </summary>
      private FutureCall<MapT> wrappedFuture;

      /// <summary>
      /// Maps a plain value by wrapping the mapped value in an already successful future, which
      /// reuses the flat-map constructor. For example, a base future yielding 3 with t =&gt; t * 2
      /// ends with a Result of 6.
      /// </summary>
      public MainThreadFuture(Future<T> baseFuture, MapFunc<T, MapT> mapFunc)
         : this(baseFuture, (t => FutureFactory.Success(mapFunc(t)))) {}

      public MainThreadFuture(Future<T> baseFuture, MapFunc<T, Future<MapT>> mapFunc) : this(baseFuture,
         (Result<T> r) =>
         {
            // A base error is passed straight through as an error future, and mapFunc is not
            // called.
            if (r.HasError)
            {
               return FutureFactory.Error<MapT>(r.Error);
            }

            Future<MapT> mappedFuture;
            // Catching here turns an exception thrown by mapFunc into an error future, so the
            // exception does not escape the coroutine.
            try
            {
               mappedFuture = mapFunc(r.Result);
            }
            catch (Exception e)
            {
               mappedFuture = FutureFactory.Error<MapT>(e);
            }

            return mappedFuture;
         })
      {
      }

      public MainThreadFuture(Future<T> baseFuture, MapFunc<Result<T>, Future<MapT>> mapFunc)
      {
         this.baseFuture = baseFuture;
         this.wrappedFuture = FutureFactory.NewFuture<MapT>();
         // Because the coroutine is a scene coroutine, it is stopped before a scene load; in that
         // case nothing sets wrappedFuture.
         CoroutineRunner.Instance.SafeStartSceneCoroutine(WaitBaseFuture(mapFunc));
      }

      private IEnumerator WaitBaseFuture(MapFunc<Result<T>, Future<MapT>> mapFunc)
      {
         // The do-while yields at least one frame even when the base future is already done, so
         // the map never runs during the constructor call.
         do
         {
            yield return null;
         } while (!baseFuture.Done);

         // The base future itself is passed as the Result<T>, so the map sees its error or its
         // value directly.
         var mappedFuture = mapFunc(baseFuture);

         // The mapped future may itself be asynchronous, so it is polled frame by frame as well.
         while (!mappedFuture.Done)
         {
            yield return null;
         }

         if (mappedFuture.Success)
         {
            this.wrappedFuture.SetResult(mappedFuture.Result);
         }
         else
         {
            this.wrappedFuture.SetError(mappedFuture.Error);
         }
      }

      #region Future実装

      /// <summary>
      /// The explicit non-generic interface members forward to the typed members below, which
      /// delegate to wrappedFuture.
      /// </summary>
      object Future.Get()
      {
         return this.Get();
      }

      object Future.Get(float timeoutSec)
      {
         return this.Get(timeoutSec);
      }

      Future Future.Wait()
      {
         return this.Wait();
      }

      Future Future.Wait(float timeoutSec)
      {
         return this.Wait(timeoutSec);
      }

      MapT Result<MapT>.Result => wrappedFuture.Result;

      object Result.Result => wrappedFuture.Result;

      public MapT Get()
      {
         return wrappedFuture.Get();
      }

      public MapT Get(float timeoutSec)
      {
         return wrappedFuture.Get(timeoutSec);
      }

      public Future<MapT> Wait()
      {
         return wrappedFuture.Wait();
      }

      public Future<MapT> Wait(float timeoutSec)
      {
         return wrappedFuture.Wait(timeoutSec);
      }

      /// <summary>
      /// The cast selects the non-generic OnComplete overload of the inner future.
      /// </summary>
      public void OnComplete(Action<Result> callback)
      {
         ((Future) wrappedFuture).OnComplete(callback);
      }

      public void OnComplete(Action<Result<MapT>> callback)
      {
         wrappedFuture.OnComplete(callback);
      }

      public void OnSuccess(Action<object> callback)
      {
         wrappedFuture.OnSuccess(callback);
      }

      public void OnSuccess(Action<MapT> callback)
      {
         wrappedFuture.OnSuccess(callback);
      }

      public void OnError(Action<Exception> callback)
      {
         wrappedFuture.OnError(callback);
      }

      public Future<To> Map<To>(MapFunc<MapT, To> mapFunc)
      {
         return wrappedFuture.Map(mapFunc);
      }

      public RestrictedFuture<To> CoFlatMap<To>(MapFunc<MapT, Future<To>> flatMapFunc)
      {
         return wrappedFuture.CoFlatMap(flatMapFunc);
      }

      public Future<To> FlatMap<To>(MapFunc<MapT, Future<To>> flatMapFunc)
      {
         return wrappedFuture.FlatMap(flatMapFunc);
      }

      public Future<MapT> Recover(MapFunc<Exception, MapT> recoverFunc)
      {
         return wrappedFuture.Recover(recoverFunc);
      }

      public Future<Tuple2<MapT, T2>> Join<T2>(Future<T2> future)
      {
         return wrappedFuture.Join(future);
      }

      public Future<MapT> Select(Future<MapT> future)
      {
         return wrappedFuture.Select(future);
      }

      public IEnumerator CoComplete(Action<Result> callback)
      {
         return ((Future) wrappedFuture).CoComplete(callback);
      }

      public IEnumerator CoComplete(Action<Result<MapT>> callback)
      {
         return wrappedFuture.CoComplete(callback);
      }

      public IEnumerator CoComplete(float timeoutSec, Action<Result> callback)
      {
         return ((Future) wrappedFuture).CoComplete(timeoutSec, callback);
      }

      public IEnumerator CoComplete(float timeoutSec, Action<Result<MapT>> callback)
      {
         return wrappedFuture.CoComplete(timeoutSec, callback);
      }

      /// <summary>
      /// These flags reflect the inner future, not baseFuture. Done stays false for at least one
      /// frame after the base completes, until the coroutine copies the outcome.
      /// </summary>
      public bool Done => wrappedFuture.Done;
      public Exception Error => wrappedFuture.Error;
      public bool Success => wrappedFuture.Success;
      public bool HasError => wrappedFuture.HasError;


      #endregion
   }
}
