/*
 * Plane UI settings for the island editing screen: the prefab is loaded from
 * Prefabs/Island/UI/IslandEditingUI, and the block cover, the user status UI and both the left and
 * right pillars are all turned off.
 */
using Belretec.Home;

namespace Belretec.Island.UI.IslandEditing {
    public class IslandEditingUIParameter
        : PlaneUIParameter {

        protected override string UIPath {
            get {
                return "Prefabs/Island/UI/IslandEditingUI";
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
