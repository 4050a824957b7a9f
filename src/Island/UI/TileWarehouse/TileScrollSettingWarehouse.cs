/*
 * Supplies the tile scroll view with the warehouse's shared selection list from the scene's
 * TileWarehouseUIRoot, or null when none exists, and caps selection at ten tiles.
 */
using Belretec.Common;
using Belretec.Island.UI.TileScroll;
using Elrezo;

namespace Belretec.Island.UI.TileWarehouse {
	public class TileScrollSettingWarehouse : TileScrollSetting {
		public override ListWithChangedEvent<long> SelectingOwnedTileIds {
			get {
				if (OneSceneSingletonMonoBehaviour<TileWarehouseUIRoot>.Instance != null) {
					return OneSceneSingletonMonoBehaviour<TileWarehouseUIRoot>.Instance.Variables.SelectingOwnedTileIds;
				} else {
					return null;
				}
			}
		}

		public override int MaxSelectingTilesCount {
			get {
				return 10;
			}
		}
	}
}
