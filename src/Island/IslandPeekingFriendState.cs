/*
 * Friend-island peeking that adds only navigation. The back button opens the owner's page in Home,
 * and the home button opens Home with no argument.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Home;
using Belretec.Island.Marionettes;
using Belretec.MyPage;

namespace Belretec.Island
{
    public class IslandPeekingFriendState : IslandPeekingBase
    {
        public override void ClickBackButtonOnIslandBasicUI()
        {
            // Reads OwnerUserId.Value directly, so an owner id must be set before this is clicked.
            SceneTransitionManager.Instance.PushScene(ScenePath.Home, Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(true), new HomeSceneArgument(PlaneUIName.MyPage,new MyPageUIArgument(12, IslandVariables.Instance.OwnerUserId.Value)));
        }
        
        public override void ClickHomeButtonOnIslandBasicUI()
        {
            SceneTransitionManager.Instance.PushScene(ScenePath.Home, Common.UI.SceneTransition.NowLoadingFadeScreen.OpenNowLoadingScreen(true));
        }
    }
}
