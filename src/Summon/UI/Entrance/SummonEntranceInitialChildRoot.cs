/*
 * Implements the entrance's starting state: it shows the summon list, hides the confirm and result
 * windows, and answers a play request by opening confirmation. Close and back first dismiss an
 * open confirm dialog. Otherwise Close pops the whole scene behind a loading screen, and back
 * returns to the home entrance.
 */
using Belretec.Common;
using Belretec.Common.UI.SceneTransition;
using Belretec.Home;
using Belretec.Shop.Repository;
using Belretec.Shop.UI.Canvas;
using Belretec.Summon.UI.Models;
using Elrezo;

namespace Belretec.Summon.UI.Entrance
{
    public class SummonEntranceInitialChildRoot : SummonEntranceChildRoot
    {
        private SummonEntranceRoot root;

        public override void OnChangeState(SummonEntranceRoot root)
        {
            // The root is kept for PlayGacha and Close, so OnChangeState must run before those are
            // called.
            this.root = root;
            root.summonEntranceUI.Show();
            root.confirmWindowUI.HideWindow();
            root.resultWindowUI.HideWindow();
        }

        public override void PlayGacha(GachaModel gachaModel)
        {
            ShowConfirm(root, gachaModel);
        }

        public override void Close()
        {
            // If a dialog was open, this press only closes it and the scene stays.
            if (HideConfirm(root))
            {
                return;
            }

            // Leaves the summon scene entirely, with the now-loading fade screen covering the
            // transition.
            SceneTransitionManager.Instance.PopScene(
                loadingScreen: NowLoadingFadeScreen.OpenNowLoadingScreen(true));
        }

        public override void ClickBackButton()
        {
            if (IsShowingConfirm)
            {
                HideConfirm(root);
                return;
            }

            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.HomeEntrance, gameObject.scene);
        }

        public override void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.HomeEntrance, gameObject.scene);
        }
    }
}
