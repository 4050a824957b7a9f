/*
 * Touch trigger for the battle: clicks are regulated by an allowance, movement under 5 does not
 * count as a drag, and long presses are disabled.
 */
using Belretec.Common.UI.Input.Single;

namespace Belretec.Battle
{
    public class BattleEventTrigger : SingleTouchEventTrigger
    {
        public override ClickRegulation ClickRegulation { get { return ClickRegulation.Allowance; } }
        public override float NotDragAllowance { get { return 5f; } }
        public override bool CanLongPress { get { return false; } }
    }
}
