/*
 * Tile scroll storekeeper that lets the base set an item's init parameters and then gives the item
 * the tile scroll setting assigned in the Inspector, which is also exposed as ScrollSetting.
 */
using UnityEngine;

namespace Belretec.Island.UI.TileScroll
{
    public class TileScrollStorekeeper : Belretec.Common.UI.SavingScroll.AutoMoveScrollStorekeeper<TileScrollView, TileScrollItem>
    {
        [SerializeField] TileScrollSetting tileScrollSetting = default;

        public TileScrollSetting ScrollSetting => tileScrollSetting;

        public override void SetItemParametersToInit(TileScrollItem item)
        {
            base.SetItemParametersToInit(item);

            item.SetSetting(tileScrollSetting);
        }
    }
}
