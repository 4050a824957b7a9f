using Belretec.Title;
using Xunit;

namespace Game.Tests.Home
{
    public class TitleProcedureStateTests
    {
        [Fact]
        public void AStepIsCheckedOnceAndRunUntilCompleted()
        {
            // The title scene's flags start as Empty: checked, then run while Uncompleted.
            TitleProcedureState state = TitleProcedureState.Empty;
            Assert.True(state.IsEmpty());
            Assert.True(state.IsUncompleted());
            Assert.False(state.IsCompleted());

            // A failed check leaves the step to be run, but it is never checked again.
            state.Update(false);
            Assert.False(state.IsEmpty());
            Assert.True(state.IsUncompleted());

            state.Update(true);
            Assert.True(state.IsCompleted());
            Assert.False(state.IsUncompleted());
            Assert.True(state == TitleProcedureState.Completed);
        }
    }
}
