/*
 * Plane UI settings for the island home screen: prefab Prefabs/Island/UI/IslandHomeUI, title bar
 * image Common/TitleBar/Island, no block cover, the user status UI shown, and false for
 * ShouldCloseLoadingScreen.
 */
using Belretec.Home;

namespace Belretec.Island.UI.IslandHome {
    public class IslandHomeUIParameter
        : PlaneUIParameter {

        protected override string UIPath {
            get {
                return "Prefabs/Island/UI/IslandHomeUI";
            }
        }

        public override string TitleImagePath {
            get {
                return "Common/TitleBar/Island";
            }
        }

        public override bool IsBlockCoverEnabled {
            get {
                return false;
            }
        }

        public override bool ShouldCloseLoadingScreen {
            get {
                return false;
            }
        }

        public override bool ShowsUserStatusUI {
            get {
                return true;
            }
        }
    }
}
