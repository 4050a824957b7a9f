/*
 * Exercises the animation blocks' completion contract: each step receives a callback it must call
 * to report that it has finished, and a collection calls its own completion action only once its
 * children have reported. The tests capture those callbacks and call them by hand, so all progress
 * happens synchronously inside those calls and no frame loop is needed. Sequences, parallel sets,
 * staggered sets and single steps are checked, including stopping a step and running an empty
 * sequence.
 */
using System;
using System.Collections.Generic;
using AnimationBlockLibrary;
using Xunit;

namespace Game.Tests.Common
{
    public class AnimationBlockTests
    {
        [Fact]
        public void ASequenceRunsEachStepAfterThePreviousOneHasFinished()
        {
            var order = new List<string>();
            Action finishSecond = null;
            var sequence = new SequentialAnimationCollection();
            // The overload taking a plain action counts the step as finished when the action
            // returns, which is why Execute runs straight through to the second step.
            sequence.Add(() => order.Add("first"));
            sequence.Add(done => { order.Add("second"); finishSecond = done; });
            sequence.Add(() => order.Add("third"));
            var finished = false;

            sequence.Execute(() => finished = true);
            Assert.Equal(new[] { "first", "second" }, order);
            Assert.False(finished);
            Assert.True(sequence.Executing);

            finishSecond();
            Assert.Equal(new[] { "first", "second", "third" }, order);
            Assert.True(finished);
            Assert.False(sequence.Executing);
        }

        [Fact]
        public void AParallelCollectionFinishesWhenItsLastChildDoes()
        {
            var finishers = new List<Action>();
            var parallel = new ParallelAnimationCollection();
            parallel.Add(done => finishers.Add(done));
            parallel.Add(done => finishers.Add(done));
            var finished = false;

            parallel.Execute(() => finished = true);
            Assert.Equal(2, finishers.Count);
            // The children finish in reverse order, so completion has to wait until both have
            // reported, whichever finishes last.
            finishers[1]();
            Assert.False(finished);
            finishers[0]();
            Assert.True(finished);
        }

        [Fact]
        public void AStoppedStepNeverCallsBack()
        {
            Action finish = null;
            var single = new SingleAnimation(done => finish = done);
            var called = false;

            single.Execute(() => called = true);
            single.Stop();
            // The captured callback is called after Stop and must be ignored, so a late finish
            // cannot reach the completion action.
            finish();

            Assert.False(called);
            Assert.False(single.Executing);
        }

        [Fact]
        public void AStaggeredCollectionStopsExecutingOnceItsStepsHaveFinished()
        {
            // The first step starts at once, so no object is needed to wait on.
            Action finish = null;
            var staggered = new StaggeredAnimationCollection(null, 0.5f);
            staggered.Add(done => finish = done);
            var finished = false;

            staggered.Execute(() => finished = true);
            Assert.True(staggered.Executing);
            finish();

            Assert.True(finished);
            Assert.False(staggered.Executing);
        }

        [Fact]
        public void AnEmptySequenceFinishesAtOnce()
        {
            var finished = false;
            new SequentialAnimationCollection().Execute(() => finished = true);
            Assert.True(finished);
        }
    }
}
