/*
 * Scene singleton that coordinates the tile warehouse screen. On Start it takes the caller from
 * the argument held by the plane parent UI, initialises the shared variables, and only then builds
 * the UI. Sell, place and withdraw hand the selected ids to the caller and then clear the
 * selection. Upgrade goes straight to the island scene's current child and keeps the selection. It
 * also acts as the back, home and sort and filter owner.
 */
using System.Linq;
using Belretec.Card.UI.BackButton;
using Belretec.Card.UI.HomeButton;
using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI.SortAndFilter;
using Belretec.Common.UI.UserStatus;
using Belretec.Home;
using UnityEngine.SceneManagement;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.UI.TileWarehouse {
	public class TileWarehouseUIRoot : IslandSingletonMonoBehaviour<TileWarehouseUIRoot>, IBackButtonOwner, IHomeButtonOwner, ISortAndFilterButtonOwner {
		[SerializeField] private TileWarehouseUIVariables variables;
		[SerializeField] private TileWarehouseUIBuilder builder;

		public TileWarehouseUIVariables Variables {
			get {
				return this.variables;
			}
		}

		public TileWarehouseUIBuilder Builder {
			get {
				return this.builder;
			}
		}

		private void Start() {
			var parent = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene);
			var argument = parent.GetUIArgument<TileWarehouseUIArgument>();
			if (argument.IsDefined) {
				this.Variables.SetCaller(argument.Get().Caller);
			}
			// Without an argument the caller stays null and Init produces an empty tile list.
			this.Variables.Init();

			this.Builder.Init();
		}

		protected override void OnDestroy() {
			// The variables component is destroyed together with this root.
			Object.Destroy(this.variables);
			base.OnDestroy();
		}

		private void ClearSelectingOwnedTileIds() {
			this.Variables.SelectingOwnedTileIds.Clear();
		}

		public void ClickClearButton() {
			this.ClearSelectingOwnedTileIds();
		}

		public void ClickUpgradeButton() {
			IslandSceneRoot.Instance.CurrentChild.ClickUpgradeTileButoon(
				this.variables.SelectingOwnedTileIds.Enumerable
			);
		}

		public void ClickSellButton() {
			// An empty selection returns before the caller check, so a missing caller throws only
			// when tiles are actually selected.
			if (this.Variables.SelectingOwnedTileIds.Empty) {
				return;
			}
			if (this.Variables.Caller == null) {
				throw new System.NullReferenceException();
			}

			this.Variables.Caller.ClickSellTilesButton(this.variables.SelectingOwnedTileIds.Enumerable);
			// The selection is cleared only after the caller has been handed the ids.
			this.ClearSelectingOwnedTileIds();
		}

		public void ClickPlaceButton() {
			if (this.Variables.SelectingOwnedTileIds.Empty) {
				return;
			}
			if (this.Variables.Caller == null) {
				throw new System.NullReferenceException();
			}

			this.Variables.Caller.ClickPlaceTilesButton(this.variables.SelectingOwnedTileIds.Enumerable);
			this.ClearSelectingOwnedTileIds();
		}

		public void ClickWithdrawButton() {
			if (this.Variables.SelectingOwnedTileIds.Empty) {
				return;
			}
			if (this.Variables.Caller == null) {
				throw new System.NullReferenceException();
			}

			this.Variables.Caller.ClickWithdrawTilesButton(this.variables.SelectingOwnedTileIds.Enumerable);
			this.ClearSelectingOwnedTileIds();
		}

		public void ClickHomeButton() {
			IslandSceneRoot.Instance.CurrentChild.ClickHomeButtonOnIslandBasicUI();
		}

		public void ClickBackButton() {
			var parent = SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(this.gameObject.scene);
			parent.PopUI(PlaneUIName.IslandHidden, null);
		}

		public void ChangeSortAndFilter() {
		}

		public void FinishChangingSortAndFilter() {
			// Re-running Init re-reads, filters and sorts the list, and drops selected ids that no
			// longer appear in it.
			this.Variables.Init();
		}

		public ISortKeys SortKeys {
			get {
				return this.Variables.SortKeys;
			}
		}

		public IFilterGroups FilterGroups {
			get {
				return this.Variables.FilterGroups;
			}
		}

		public UIUsingSortAndFilter UIId {
			get {
				return this.Variables.UIId;
			}
		}
	}
}
