/*
 * Groups the four root UIs of the plane screen: background, plane parent, user status and overlay.
 * They are set once in the constructor and are read-only afterwards.
 */
using Belretec.Common.UI.UserStatus;

using Belretec.Home.UI.Background;

namespace Belretec.Home
{
    public class PlaneRootUIGroup
    {
        /// <summary>
        /// Matches the number of UIs this group holds, which is four.
        /// </summary>
        public const int UICount = 4;

        public PlaneRootUIGroup(
            PlaneBackgroundUI backgroundUI,
            PlaneParentUI planeParentUI,
            UserStatusUI userStatusUI,
            PlaneOverlayUI overlayUI)
        {
            this.BackgroundUI = backgroundUI;
            this.PlaneParentUI = planeParentUI;
            this.UserStatusUI = userStatusUI;
            this.OverlayUI = overlayUI;
        }

        public PlaneBackgroundUI BackgroundUI { get; private set; }
        public PlaneParentUI PlaneParentUI { get; private set; }
        public UserStatusUI UserStatusUI { get; private set; }
        public PlaneOverlayUI OverlayUI { get; private set; }
    }
}
