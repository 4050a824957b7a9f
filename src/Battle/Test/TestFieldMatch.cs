/*
 * Test hook that highlights the current field matches for a player. End runs the stored end
 * animation once and turns the match highlight off.
 */
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestFieldMatch : TestSomething, ITestEndable
    {
        public Field field;
        public Player player;
        public bool ignoreOpponent;
        private AnimationBlockLibrary.AnimationBlock endAnim;

        public override void Test()
        {
            var matches = field.FindMatches();
            Field.FieldAnimationWithEnd anim = field.HighlightMatches(matches, player, ignoreOpponent);
            this.endAnim= anim.endAnim;
            anim.anim.Execute();
        }

        public void End()
        {
            if (this.endAnim != null) {
                this.endAnim.Execute();
                this.endAnim = null;
                // Only reached while a highlight from Test is still pending, so repeated End calls
                // leave the field alone.
                field.HighlightMatchesOff();
            }
        }
    }
}
