using System;
using Belretec.Common.UI;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;

namespace Belretec.Common
{
   /// <summary>
   /// Waits for a future in a coroutine on the shared runner, so its callbacks run on the main loop.
   /// </summary>
   public static class FutureExtension
   {
      /// <summary>
      /// Calls onSuccess with the result, or onError with the error, once the future is done. The
      /// returned future completes after that call with the same outcome, or with the callback's
      /// own exception if it throws.
      /// </summary>
      public static Future<T> CoCompleteWithCoroutineRunner<T>(this Future<T> future, Action<T> onSuccess, Action<Exception> onError = null)
      {
         var completed = FutureFactory.NewFuture<T>();
         CoroutineRunner.Instance.SafeStartCoroutine(future.CoComplete((Result<T> r) =>
         {
            try
            {
               if (r.HasError)
               {
                  onError.SafeCall(r.Error);
               }
               else
               {
                  onSuccess.SafeCall(r.Result);
               }
            }
            catch (Exception e)
            {
               completed.SetError(e);
               return;
            }

            if (r.HasError)
            {
               completed.SetError(r.Error);
            }
            else
            {
               completed.SetResult(r.Result);
            }
         }));
         return completed;
      }
   }
}
