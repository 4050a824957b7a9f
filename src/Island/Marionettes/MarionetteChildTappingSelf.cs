/*
 * Runs a specific motion while clearing the tapped flag on every update and removing the self-tap
 * interrupter from the inherited interrupter list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Island.Marionettes
{
    // 自分がタップされた時の動作：動作中は自分自身へのタップによる割り込みを受け付けない
    public class MarionetteChildTappingSelf : MarionetteChildSpecificMotion
    {
        protected override bool LateUpdateChildAdditionally()
        {
            MA.Variables.ResetTappedFlag();
            return base.LateUpdateChildAdditionally();
        }
        
        protected override IEnumerable<MarionetteInterrupter> GetInterrupters()
        {
            return base.GetInterrupters().Where(interrupter => interrupter != Marionette.InterrupterTappingSelf);
        }
    }
}
