/*
 * Implements the warehouse caller for the island scene. Each button action passes the chosen owned
 * tile ids to the scene's current child state, and the sellable id list comes from the scene's
 * ClientTileRepository.
 */
using System.Collections.Generic;
using Belretec.Common;

namespace Belretec.Island.UI.TileWarehouse {
	public class TileWarehouseUICallerInIslandScene : ITileWarehouseUICaller {
		public void ClickSellTilesButton(IEnumerable<long> ownedTileIds) {
			IslandSceneRoot.Instance.CurrentChild.ClickSellTilesButoon(ownedTileIds);
		}

		public void ClickPlaceTilesButton(IEnumerable<long> ownedTileIds) {
			IslandSceneRoot.Instance.CurrentChild.ClickPlaceTilesButoon(ownedTileIds);
		}

		public void ClickWithdrawTilesButton(IEnumerable<long> ownedTileIds) {
			IslandSceneRoot.Instance.CurrentChild.ClickWithdrawTilesButoon(ownedTileIds);
		}

		public List<long> GetSellableOwnedTileIds() {
			return OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.SellableOwnedTileIds;
		}
	}
}
