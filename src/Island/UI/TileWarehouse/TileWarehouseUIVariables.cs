/*
 * Holds the warehouse screen's shared state: the sellable tile list shown in the scroll view, the
 * current selection, the caller, and the sort keys and filter groups for this UI's id. Init
 * rebuilds the sellable list and trims the selection to it.
 */
using System.Collections.Generic;
using System.Linq;
using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.SortAndFilter;
using UnityEngine;
using Elrezo;

namespace Belretec.Island.UI.TileWarehouse {
	public class TileWarehouseUIVariables : MonoBehaviour {
		private ListWithChangedEvent<long> sellableOwnedTileIds = new ListWithChangedEvent<long>();
		private ListWithChangedEvent<long> selectingOwnedTileIds = new ListWithChangedEvent<long>();

		public ListWithChangedEvent<long> SellableOwnedTileIds {
			get {
				return this.sellableOwnedTileIds;
			}
		}

		public ListWithChangedEvent<long> SelectingOwnedTileIds {
			get {
				return this.selectingOwnedTileIds;
			}
		}

		public ITileWarehouseUICaller Caller { get; protected set; }
		public ClientTileSortKeys SortKeys { get; protected set; }
		public ClientTileFilterGroups FilterGroups { get; protected set; }

		public UIUsingSortAndFilter UIId {
			get {
				return UIUsingSortAndFilter.TileWarehouse;
			}
		}

		private void Awake() {
			this.SelectingOwnedTileIds.Set(new List<long>());
			this.SortKeys = new ClientTileSortKeys(this.UIId);
			this.FilterGroups = new ClientTileFilterGroups(this.UIId);
		}

		public void SetCaller(ITileWarehouseUICaller caller) {
			this.Caller = caller;
		}

		public void Init() {
			var ownedTileIds = (this.Caller != null) ? 
				this.Caller.GetSellableOwnedTileIds() : 
				new List<long>();
			// Ids the repository cannot resolve are dropped, and the rest are filtered, sorted by
			// the sort keys and mapped back to owned tile ids. For example, ids [5, 9, 12], where
			// 9 is unknown and 12 fails a filter, give [5].
			var sellableBuildingIds = ownedTileIds
				.Select(ownedTileId => OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId))
				.Where(option => option.IsDefined)
				.Select(option => option.Get())
				.Where(this.FilterGroups.Filterate)
				.OrderBy(clientTile => clientTile, this.SortKeys)
				.Select(clientTile => clientTile.OwnedTileId)
				.ToList();
			// Intersect keeps the selection's order but removes duplicates and any id not in the
			// new list. The selection is set before the sellable list.
			this.SelectingOwnedTileIds.Set(this.SelectingOwnedTileIds.Enumerable.Intersect(sellableBuildingIds).ToList());
			this.SellableOwnedTileIds.Set(sellableBuildingIds);
		}
	}
}
