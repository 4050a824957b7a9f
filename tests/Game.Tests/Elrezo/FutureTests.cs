/*
 * Checks the future type's chaining, joining and coroutine waiting. A failure skips Map and
 * reaches the error callbacks until Recover turns it into a value. Join completes only when both
 * sides do and bundles two errors into one. A coroutine waiting on a future ends once the future
 * completes or its timeout runs out.
 */
using System;
using Elrezo.Concurrent;
using Elrezo.Concurrent.Factory;
using Xunit;

namespace Game.Tests.Elrezo
{
    public class FutureTests
    {
        [Fact]
        public void AnErrorSkipsMapsUntilRecoverAndReachesTheCallbacks()
        {
            var mapped = false;
            Exception seen = null;
            // The function runs asynchronously and throws, so the mapped future fails without its
            // map ever running.
            var failed = AsyncFactory.Start(new Function0<int>(() => { throw new InvalidOperationException("no reply"); }))
                .Map(v => { mapped = true; return v + 1; });
            failed.OnError(e => seen = e);

            Assert.Throws<InvalidOperationException>(() => failed.Get(5f));
            // A callback registered before the error runs on the failing thread, after Get wakes.
            System.Threading.SpinWait.SpinUntil(() => seen != null, 5000);
            Assert.False(mapped);
            Assert.IsType<InvalidOperationException>(seen);

            // Recover turns any error into -1, and FlatMap chains a second asynchronous call on
            // that value, giving "got -1".
            var recovered = failed.Recover(e => -1).FlatMap(v => AsyncFactory.Start(new Function0<string>(() => "got " + v)));
            Assert.Equal("got -1", recovered.Get(5f));
        }

        [Fact]
        public void JoinWaitsForBothAndGathersTwoErrors()
        {
            var pending = FutureFactory.NewFuture<string>();
            var joined = FutureFactory.Success(3).Join(pending);
            Assert.False(joined.Done);
            pending.SetResult("three");
            Assert.Equal(3, joined.Get(1f).V1);
            Assert.Equal("three", joined.Get(1f).V2);

            var both = FutureFactory.Error<int>(new Exception("a")).Join(FutureFactory.Error<int>(new Exception("b")));
            var multi = Assert.IsType<MultiException>(both.Error);
            Assert.Equal(2, multi.Exceptions.Length);
            // A future that already has a result refuses a second one.
            Assert.Throws<NotAllowedOperationException>(() => pending.SetResult("again"));
        }

        [Fact]
        public void ACoroutineWaitsForTheResultOrTimesOut()
        {
            var future = FutureFactory.NewFuture<int>();
            Result<int> result = null;
            var routine = future.CoComplete(r => result = r);
            // The first step yields because the future is still pending, and the callback has not
            // run yet.
            Assert.True(routine.MoveNext());
            Assert.Null(result);
            future.SetResult(4);
            Assert.False(routine.MoveNext());
            Assert.Equal(4, result.Result);

            Result<int> late = null;
            var timed = FutureFactory.NewFuture<int>().CoComplete(0f, r => late = r);
            // With a zero timeout the routine ends on its first step and reports a
            // TimeoutException.
            Assert.False(timed.MoveNext());
            Assert.IsType<TimeoutException>(late.Error);
        }
    }
}
