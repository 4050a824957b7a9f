/*
 * Fills the warehouse tile scroll view from the shared sellable tile id list. On Start it sets the
 * empty-list message and registers a listener, so each change to that list re-initialises the
 * scroll view with the new ids. IsPrepared turns true once an init reports it has finished. The
 * listener is removed on destroy only if the UI root still exists.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.SortAndFilter;
using Belretec.Home;
using Belretec.Island.UI.TileScroll;
using UnityEngine;

namespace Belretec.Island.UI.TileWarehouse {
	public class TileWarehouseScrollViewRoot : MonoBehaviour, IPlaneUIStarter {
		private const string EmptyScrollViewMessage = "該当する島がありません";
		[SerializeField] private TileScrollView tileScrollView;
		[SerializeField] private RectTransform emptyScrollViewMessageParent;

		public SavingScrollView ScrollView {
			get {
				return this.tileScrollView;
			}
		}

		/// <summary>
		/// Nothing resets this to false, so after the first finished init it stays true even while
		/// later inits run.
		/// </summary>
		private bool isPrepared;
		public bool IsPrepared {
			get {
				return this.isPrepared;
			}
		}

		private void Start() {
			this.tileScrollView.SetEmptyScrollViewMessage(
				this.emptyScrollViewMessageParent, TileWarehouseScrollViewRoot.EmptyScrollViewMessage
			);

			var uiVariables = Belretec.Common.OneSceneSingletonMonoBehaviour<TileWarehouseUIRoot>.Instance.Variables;
			uiVariables.SellableOwnedTileIds.ResistChangedListener(this.OnSellableOwnedTileIdsChanged, true);
		}

		private void OnSellableOwnedTileIdsChanged(List<long> ownedTileIds) {
			this.tileScrollView.Init(
				ownedTileIds,
				new ScrollViewInitParameter()
					.SetCallbackInitFinished(
						() => this.isPrepared = true
					)
			);
		}

		private void OnDestroy() {
			if (OneSceneSingletonMonoBehaviour<TileWarehouseUIRoot>.Instance != null) {
				var uiVariables = OneSceneSingletonMonoBehaviour<TileWarehouseUIRoot>.Instance.Variables;
				uiVariables.SellableOwnedTileIds.UnresistChangedListener(this.OnSellableOwnedTileIdsChanged);
			}
		}
	}
}
