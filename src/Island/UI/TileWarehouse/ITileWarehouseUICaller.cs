using System.Collections.Generic;

namespace Belretec.Island.UI.TileWarehouse
{
    /// <summary>
    /// The scene that opens the tile warehouse, and takes its button presses.
    /// </summary>
    public interface ITileWarehouseUICaller
    {
        void ClickSellTilesButton(IEnumerable<long> ownedTileIds);
        void ClickPlaceTilesButton(IEnumerable<long> ownedTileIds);
        void ClickWithdrawTilesButton(IEnumerable<long> ownedTileIds);
        List<long> GetSellableOwnedTileIds();
    }
}
