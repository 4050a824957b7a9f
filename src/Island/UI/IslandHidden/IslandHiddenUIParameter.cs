/*
 * Plane UI settings for the hidden-UI island screen: the prefab is loaded from
 * Prefabs/Island/UI/IslandHiddenUI, and the block cover, the user status UI and both the left and
 * right pillars are all off.
 */
using Belretec.Home;

namespace Belretec.Island.UI.IslandHidden {
    public class IslandHiddenUIParameter
        : PlaneUIParameter {

        protected override string UIPath {
            get {
                return "Prefabs/Island/UI/IslandHiddenUI";
            }
        }

        public override bool IsBlockCoverEnabled {
            get {
                return false;
            }
        }

        public override bool ShowsUserStatusUI {
            get {
                return false;
            }
        }

        public override bool ShowsLeftPillar {
            get {
                return false;
            }
        }

        public override bool ShowsRightPillar {
            get {
                return false;
            }
        }
    }
}
