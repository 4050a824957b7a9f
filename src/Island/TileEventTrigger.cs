/*
 * Sets the input behaviour for tiles: clicks use the Allowance regulation and the not-drag
 * allowance is 20.0.
 */
using Belretec.Common.UI.Input.Single;

namespace Belretec.Island {
    public class TileEventTrigger : IslandEventTrigger {
        public TileEventTrigger() {

        }
        public override ClickRegulation ClickRegulation {
            get {
                return ClickRegulation.Allowance;
            }
        }
        public override float NotDragAllowance {
            get {
                return 20.0f;
            }
        }
    }
}
