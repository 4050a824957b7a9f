/*
 * Binds a check box to TileSaleUIRoot's placed-tiles flag, reading CanSellPlacedTiles and toggling
 * it through ClickPlacedTilesCheckBox.
 */
using UnityEngine;

namespace Belretec.Island
{
    /// <summary>
    ///  設置済み島を売却するか
    /// </summary>
    public class CanSellPlacedTilesCheckBox : CanSellCheckBox
    {
        protected override bool CanSell
        {
            get { return TileSaleUIRoot.Instance.CanSellPlacedTiles; }
        }

        protected override void ClickCheckBox()
        {
            TileSaleUIRoot.Instance.ClickPlacedTilesCheckBox();
        }
    }
}
