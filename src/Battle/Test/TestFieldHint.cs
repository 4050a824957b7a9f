/*
 * Test hook that highlights the moves that would make a match for the chosen player. It keeps the
 * matching end animation so that End can undo the highlight later.
 */
using UnityEngine;

namespace Belretec.Battle.Test
{
    public class TestFieldHint : TestSomething, ITestEndable
    {
        public Field field;
        public Player player;
        public bool captainsNotImportant;
        private AnimationBlockLibrary.AnimationBlock endAnim;

        public override void Test()
        {
            var moves = field.FindMatchingMoves(player, captainsNotImportant);
            var anim = field.HighlightMatchingMoves(moves);
            this.endAnim = anim.endAnim;
            anim.anim.Execute();
        }

        public void End() {
            if (this.endAnim != null) {
                this.endAnim.Execute();
                // Cleared after running, so a second End call does nothing.
                this.endAnim = null;
            }
        }
    }
}
