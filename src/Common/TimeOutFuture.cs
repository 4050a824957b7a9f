/*
 * Races a base future against a coroutine timer and returns a new future that is settled by
 * whichever finishes first. WaitTimeout polls once per frame. If the base future is still not done
 * after timeoutSec seconds of wall-clock time, it fails a helper future with a TimeoutException.
 * Each completion handler checks the other side's Done before copying its outcome into the
 * returned future.
 */
using System;
using System.Collections;
using Belretec.Common.UI;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;

namespace Belretec.Common
{
   public class TimeOutFuture
   {
      public const float DefaultTimeoutSecArg = 30;

      public TimeOutFuture()
      {
      }

      public static Future<T> Create<T>(Future<T> baseFuture, float timeoutSec = TimeOutFuture.DefaultTimeoutSecArg)
      {
         var f = FutureFactory.NewFuture<T>();

         // The helper future is only ever completed with the timeout error; it is never given a
         // result.
         var waitingTimeoutFuture = FutureFactory.NewFuture<T>();

         CoroutineRunner.Instance.SafeStartSceneCoroutine(WaitTimeout(baseFuture, waitingTimeoutFuture, timeoutSec));

         waitingTimeoutFuture.OnComplete((r) =>
         {
            // A base future that completed first has already settled f, so the timeout outcome is
            // dropped.
            if (baseFuture.Done)
            {
               return;
            }

            if (r.Success)
            {
               f.SetResult(r.Result);
            }
            else
            {
               f.SetError(r.Error);
            }
         });

         baseFuture.OnComplete(r =>
         {
            // Once the timeout has fired, a late base result is ignored and f keeps its timeout
            // error.
            if (waitingTimeoutFuture.Done)
            {
               return;
            }

            if (r.Success)
            {
               f.SetResult(r.Result);
            }
            else
            {
               f.SetError(r.Error);
            }
         });

         return f;
      }

      private static IEnumerator WaitTimeout<T>(Future<T> baseFuture, FutureCall<T> waitingTimeoutFuture,
         float timeoutSec)
      {
         var start = DateTime.Now;
         // DateTime.Now measures wall-clock time, so Time.timeScale does not affect it. A
         // timeoutSec of 0 or less never enters the loop.
         while (!baseFuture.Done && (DateTime.Now - start).TotalSeconds < timeoutSec)
            yield return null;
         if (!baseFuture.Done)
         {
            waitingTimeoutFuture.SetError(new TimeoutException("time out future"));
         }
      }
   }
}
