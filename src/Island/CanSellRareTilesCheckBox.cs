/*
 * Binds a check box to TileSaleUIRoot's rare-tiles flag, reading CanSellRareTiles and toggling it
 * through ClickRareTilesCheckBox.
 */
using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    ///  レア島を売却するか
    /// </summary>
    public class CanSellRareTilesCheckBox : CanSellCheckBox
    {
        protected override bool CanSell
        {
            get { return TileSaleUIRoot.Instance.CanSellRareTiles; }
        }

        protected override void ClickCheckBox()
        {
            TileSaleUIRoot.Instance.ClickRareTilesCheckBox();
        }
    }
}
