/*
 * Plane UI switch for the friend island screen that always reports itself as prepared.
 */
using Belretec.Home;

namespace Belretec.Island.UI.IslandFriend {
    public class IslandFriendUISwitch
        : PlaneUISwitch {

        public override bool IsPrepared {
            get {
                return true;
            }
        }
    }
}
