/*
 * Plane UI switch for the editing screen that always reports itself as prepared.
 */
using Belretec.Home;

namespace Belretec.Island.UI.IslandEditing {
    public class IslandEditingUISwitch
        : PlaneUISwitch {

        public override bool IsPrepared {
            get {
                return true;
            }
        }
    }
}
