/*
 * Runs plane screen deciders without the engine to check which argument each opening gets:
 * composition and evolution hand theirs over only on the first run, and other screens hand it over
 * on every run.
 */
using System.Collections;
using Belretec.Home;
using Xunit;

namespace Game.Tests.Home
{
    public class PlaneUIDeciderTests
    {
        private static void RunDecide(PlaneUIDecider decider)
        {
            var e = decider.Decide();
            // Steps the coroutine to its end in place of the engine, which leaves UIName and UIArg
            // set on the decider.
            while (e.MoveNext()) { }
        }

        [Fact]
        public void CompositionAndEvolutionHandTheirArgumentOnlyToTheFirstOpening()
        {
            foreach (var name in new[] { PlaneUIName.Composition, PlaneUIName.Evolution })
            {
                var arg = new object();
                var decider = PlaneUIDecider.Decider(name, arg);

                RunDecide(decider);
                Assert.Equal(name, decider.UIName);
                Assert.Same(arg, decider.UIArg);

                // Coming back to the screen (a pop re-runs the same decider) opens it bare.
                RunDecide(decider);
                Assert.Equal(name, decider.UIName);
                Assert.Null(decider.UIArg);
            }
        }

        [Fact]
        public void OtherScreensKeepTheirArgumentOnEveryOpening()
        {
            var arg = new object();
            // BattleLog stands for any screen other than the two that drop their argument.
            var decider = PlaneUIDecider.Decider(PlaneUIName.BattleLog, arg);

            RunDecide(decider);
            RunDecide(decider);

            Assert.Equal(PlaneUIName.BattleLog, decider.UIName);
            Assert.Same(arg, decider.UIArg);
        }
    }
}
