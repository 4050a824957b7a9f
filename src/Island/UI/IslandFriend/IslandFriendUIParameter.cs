/*
 * Plane UI settings for the friend island screen: the prefab is loaded from
 * Prefabs/Island/UI/IslandFriendUI, the block cover and user status UI are off, and both the left
 * and right pillars are shown.
 */
using Belretec.Home;

namespace Belretec.Island.UI.IslandFriend {
    public class IslandFriendUIParameter
        : PlaneUIParameter {

        protected override string UIPath {
            get {
                return "Prefabs/Island/UI/IslandFriendUI";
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
                return true;
            }
        }

        public override bool ShowsRightPillar {
            get {
                return true;
            }
        }
    }
}
