/*
 * Checks that adding a step returns a new path with the step and its cost appended, leaving the
 * source path unchanged so branches can share it: a, then b at 4, plus c at 3 totals 7.
 */
using Belretec.Common;
using Xunit;

namespace Game.Tests.Common
{
    public class PathTests
    {
        [Fact]
        public void AddingAStepBranchesWithoutTouchingTheOriginal()
        {
            var start = new Path<string>("a").NewPathAddedStep("b", 4);
            var left = start.NewPathAddedStep("c", 3);
            var right = start.NewPathAddedStep("d", 1);

            Assert.Equal(new[] { "a", "b" }, start.path);
            Assert.Equal(4, start.TotalCost);
            Assert.Equal(new[] { "a", "b", "c" }, left.path);
            Assert.Equal(7, left.TotalCost);
            Assert.Equal("d", right.LastStep);
            Assert.Equal(5, right.TotalCost);
        }
    }
}
