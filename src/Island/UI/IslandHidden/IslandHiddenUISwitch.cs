/*
 * Plane UI switch for the hidden-UI island screen that always reports itself as prepared.
 */
using Belretec.Home;

namespace Belretec.Island.UI.IslandHidden {
    public class IslandHiddenUISwitch
        : PlaneUISwitch {

        public override bool IsPrepared {
            get {
                return true;
            }
        }
    }
}
