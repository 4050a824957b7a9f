/*
 * Clear button of the tile warehouse. It is enabled while at least one owned tile is selected and
 * disabled otherwise, and a click calls the root's ClickClearButton.
 */
using System.Collections.Generic;
using Belretec.Common;

namespace Belretec.Island.UI.TileWarehouse
{
    public class ClearButton : Belretec.Common.UI.Input.ButtonEventTrigger
    {
        protected override void Start()
        {
            base.Start();
            TileWarehouseUIRoot.Instance.Variables.SelectingOwnedTileIds.ResistChangedListener(OnSelectingOwnedTileIds, true);
            onClick.AddListener(TileWarehouseUIRoot.Instance.ClickClearButton);
        }

        private void OnSelectingOwnedTileIds(List<long> ownedTileIds)
        {
            // Only the list passed in by the selection event is checked.
            if (!ownedTileIds.Empty())
            {
                SetEnabledState();
            }
            else
            {
                SetDisabledState();
            }
        }
    }
}
