/*
 * Reports the island home screen as prepared only once the scene transition manager's loading
 * screen is no longer animating.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Home;

namespace Belretec.Island.UI.IslandHome {

    public class IslandHomeUISwitch
        : PlaneUISwitch {

        public override bool IsPrepared {
            get {
                return !SceneTransitionManager.Instance.IsLoadingScreenAnimating;
            }
        }
    }
}
