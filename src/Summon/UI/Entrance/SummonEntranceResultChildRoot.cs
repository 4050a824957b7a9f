/*
 * Implements the state after a draw: it hides the summon list and shows the result window. That
 * window is filled from the shared GachaModel and from the treasures in the root's last
 * SummonResult. A play request re-shows the list and opens confirmation so the player can draw
 * again. Close and back dismiss an open dialog first, and otherwise they return to the initial
 * state.
 */
using Belretec.Common;
using Belretec.Home;
using Belretec.Network.API.Models;
using Belretec.Shop.Repository;
using Belretec.Shop.UI.Canvas;
using Belretec.Summon.UI.Models;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Summon.UI.Entrance
{
    public class SummonEntranceResultChildRoot : SummonEntranceChildRoot
    {
        private SummonEntranceRoot root;

        public override void OnChangeState(SummonEntranceRoot root)
        {
            this.root = root;
            root.summonEntranceUI.Hide();
            root.confirmWindowUI.HideWindow();

            // Both values must be set before entering this state, because a null SummonResult or a
            // null nested response makes this method throw.
            var gachaModel = GachaModel();
            var treasures = SummonEntranceRoot.Instance.SummonResult.drawGachaResponseInfo.rewardInfo.treasureInfos;
            root.resultWindowUI.ShowWindow(gachaModel, treasures);
        }

        public override void PlayGacha(GachaModel gachaModel)
        {
            // The summon list was hidden on entry, so it is shown again under the confirm dialog.
            root.summonEntranceUI.Show();
            ShowConfirm(root, gachaModel);
        }

        public override void Close()
        {
            if (HideConfirm(root))
            {
                return;
            }
            // With no dialog open, Close returns to the initial state instead of leaving the
            // scene.
            SummonEntranceRoot.Instance.ChangeState(SummonEntranceState.Initial);
        }

        public override void ClickBackButton()
        {
            if (IsShowingConfirm)
            {
                HideConfirm(root);
            }
            else{
                root.ChangeState(SummonEntranceState.Initial);
            }
        }

        public override void ClickHomeButton()
        {
            PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.HomeEntrance, gameObject.scene);
        }
    }
}
