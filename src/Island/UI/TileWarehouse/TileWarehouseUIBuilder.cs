/*
 * Builds the warehouse UI's decorative and control pieces once, when TileWarehouseUIRoot calls
 * Init after its variables are set up. It adds a gray marble plate with corner decorations behind
 * the buttons, pillars around the scroll view, a scroll bar bound to the scroll view root's view,
 * and a sort and filter button tied to the scene's TileWarehouseUIRoot.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.SavingScroll;
using Belretec.Common.UI.SortAndFilter;
using Elrezo;
using UnityEngine;

namespace Belretec.Island.UI.TileWarehouse {
	public class TileWarehouseUIBuilder : MonoBehaviour {
		[SerializeField] private RectTransform titleRectTransform;
		[SerializeField] private RectTransform buttonPlateRectTransform;
		[SerializeField] private RectTransform scrollViewBaseRectTransform;
		[SerializeField] private RectTransform scrollBarParent;
		[SerializeField] private TileWarehouseScrollViewRoot scrollViewRoot;
		[SerializeField] private ScrollBar scrollBarPrefab;
		[SerializeField] private SortAndFilterButtonRoot sortAndFilterButtonPrefab;

		public void Init() {
			this.CreatePlate();
			this.CreateScrollViewBase();
			this.CreateScrollBar();
			this.CreateSortAndFilterButton();
		}

		private void CreatePlate() {
			var plate = MarblePlateInstantiater.CreatePlate(this.buttonPlateRectTransform)
				.SetHalfGrayColor();
			CornerDecorationInstantiater.CreateDecoration(plate.CornerDecorationParent)
				.SetDecoration(CornerDecoration.Corner.TopLeft, CornerDecoration.Pattern.SmallGrass)
				.SetDecoration(CornerDecoration.Corner.TopRight, CornerDecoration.Pattern.Normal)
				.SetDecoration(CornerDecoration.Corner.BottomLeft, CornerDecoration.Pattern.Normal)
				.SetDecoration(CornerDecoration.Corner.BottomRight, CornerDecoration.Pattern.SmallGrass)
				.SetHalfGrayColor();
		}

		private void CreateScrollViewBase() {
			CommonUIInstantiater.PillarTopBar(this.scrollViewBaseRectTransform);
			CommonUIInstantiater.PillarBottomBar(this.scrollViewBaseRectTransform);
			CommonUIInstantiater.LeftCardListPillar(this.scrollViewBaseRectTransform);
			CommonUIInstantiater.RightCardListPillar(this.scrollViewBaseRectTransform);
		}

		private void CreateScrollBar() {
			// A missing prefab only logs an error and skips this piece; Init still goes on to
			// build the sort and filter button.
			if (this.scrollBarPrefab == null) {
				Debug.LogError("scroll bar prefab is null");
				return;
			}

			var scrollBar = Object.Instantiate(this.scrollBarPrefab);
			// Passing false keeps the prefab's local layout instead of preserving its world
			// position under the new parent.
			scrollBar.transform.SetParent(this.scrollBarParent, false);
			scrollBar.SetScrollView(this.scrollViewRoot.ScrollView);
		}

		private void CreateSortAndFilterButton() {
			if (this.sortAndFilterButtonPrefab == null) {
				Debug.LogError("sort and filter button prefab is null");
				return;
			}

			var button = Object.Instantiate(this.sortAndFilterButtonPrefab);
			button.transform.SetParent(this.titleRectTransform, false);
			// The root is passed in as the button's owner; it implements ISortAndFilterButtonOwner
			// and exposes the sort keys, filter groups and UI id.
			button.Init(Belretec.Common.OneSceneSingletonMonoBehaviour<TileWarehouseUIRoot>.Instance);
		}
	}
}
