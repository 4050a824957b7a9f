/*
 * Lays out a list of ids as a grid of equal cells inside a ScrollRect's content and passes only
 * the ids near the viewport to an IScrollStorekeeper, so items are made only for the cells that
 * can be seen. Init builds a ScrollViewIdHolder, finds or creates the needed components, sizes and
 * places the content, and asks the storekeeper for the first item set. After that, LateUpdate
 * compares the content position with the positions saved at the last updates. Any tiny move raises
 * PositionUpdating. A move of more than one cell pitch on a scrolling axis sends a new id set with
 * the Move state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.UI.SavingScroll {
	public class SavingScrollView : MonoBehaviour {
		/// <summary>
		/// Squared-distance threshold for content moves; a move whose squared length is at or below
		/// it does not count as a position change.
		/// </summary>
		private const float ZeroSquareDistance = 1.5258789e-05f;

		public enum Axis {
			Horizontal,
			Vertical
		}
		/// <summary>
		/// Receives PreInit, PostInit and each UpdateScrollItems call; Init uses it without a null
		/// check, so it has to be found by SetScrollStorekeeper.
		/// </summary>
		[SerializeField] protected IScrollStorekeeper storekeeper;
		[SerializeField] protected ScrollRect scrollRect;
		public Axis directionToArrange;
		public float itemWidth = 198f;
		public float itemHeight = 244f;
		public float horizontalItemInterval = 27f;
		public float verticalItemInterval = 31f;
		public float leftMargin = 23f;
		public float rightMargin = 23f;
		public float topMargin = 23f;
		public float bottomMargin = 23f;
		/// <summary>
		/// Cells per line across the arrangement axis: rows when arranging horizontally, columns
		/// when arranging vertically; it must be at least 1 because the id holders divide by it.
		/// </summary>
		public int linedUpLimit = 2;

		private Mask mask;
		public delegate void PositionUpdatingEventHandler(float horizontalPosition, float verticalPosition);
		/// <summary>
		/// Raised with the ScrollRect's normalized positions each time the content has moved since
		/// the last raise.
		/// </summary>
		public event PositionUpdatingEventHandler PositionUpdating;
		public delegate void ContentSizeUpdatingEventHandler(Rect contentRect, Rect viewRect);
		/// <summary>
		/// Raised after each content resize with the content and viewport rects.
		/// </summary>
		public event ContentSizeUpdatingEventHandler ContentSizeUpdating;

		protected ScrollViewIdHolder idHolder;
		/// <summary>
		/// Content position at the last visibility update; NeedUpdateVisiblity measures the drift
		/// from here.
		/// </summary>
		private Vector2 previousUpdatedVisiblityContentPosition = Vector2.zero;
		/// <summary>
		/// Content position at the last PositionUpdating check; kept apart from the visibility one
		/// because the two refresh at different distances.
		/// </summary>
		private Vector2 previousUpdatedPositionContentPosition = Vector2.zero;
		private bool isFirstInitFinished;

		protected RectTransform emptyScrollViewMessageParent;
		protected Text emptyScrollViewMessageText;
		protected string emptyScrollViewMessage = string.Empty;

		public ScrollRect ScrollRect {
			get {
				return scrollRect;
			}
		}
		public void SetScrollRect(ScrollRect scrollRect) {
			this.scrollRect = scrollRect;
		}

		public RectTransform ContentRectTransform { get; protected set; }

		public RectTransform ViewRectTransform {
			get {
				return this.transform as RectTransform;
			}
		}

		/// <summary>
		/// A subclass that returns true stops CreateMaskComponent from adding a Mask, though an
		/// existing Mask is still picked up.
		/// </summary>
		public virtual bool IsMaskHidden {
			get {
				return false;
			}
		}

		/// <summary>
		/// One cell pitch; with the defaults 198 + 27 = 225, so the visible set is recomputed after
		/// the content moves more than 225 units horizontally.
		/// </summary>
		private float HorizontalVisiblityUpdateDifference {
			get {
				return (this.itemWidth + this.horizontalItemInterval) * 1f;
			}
		}

		private float VerticalVisiblityUpdateDifference {
			get {
				return (this.itemHeight + this.verticalItemInterval) * 1f;
			}
		}

		/// <summary>
		/// Two cell pitches (450 with the defaults) of extra area on each side of the viewport, so
		/// cells are prepared before they scroll into view.
		/// </summary>
		private float HorizontalVisiblityMargin {
			get {
				return (this.itemWidth + this.horizontalItemInterval) * 2f;
			}
		}

		private float VerticalVisiblityMargin {
			get {
				return (this.itemHeight + this.verticalItemInterval) * 2f;
			}
		}

		/// <summary>
		/// Storekeeper and ScrollRect are resolved before the content is created, and the content
		/// is assigned to the ScrollRect last so dragging moves the generated or reused content.
		/// </summary>
		private void CheckComponents() {
			SetScrollStorekeeper();
			SetScrollRectComponent();
			CreateMaskComponent();
			if (ContentRectTransform == null) {
				ContentRectTransform = CreateContentRectTransform();
			}
			ScrollRect.content = ContentRectTransform;
		}

		private void SetScrollStorekeeper() {
			if (storekeeper == null) {
				storekeeper = GetComponent<IScrollStorekeeper>();
			}
			if (storekeeper == null) {
				Debug.LogError("You have to attatch a ScrollStorekeeper class to use this class.");
			}
		}

		/// <summary>
		/// An existing Mask is reused. Otherwise one is added with its graphic hidden, so it clips
		/// items without drawing anything.
		/// </summary>
		private void CreateMaskComponent() {
			if (mask == null) {
				mask = GetComponent<Mask>();
			}
			
			if (mask != null) {
				return;
			}

			if (IsMaskHidden) {
				return;
			}

			mask = gameObject.AddComponent<Mask>();
			mask.showMaskGraphic = false;
		}

		private void SetScrollRectComponent() {
			if (this.scrollRect == null) {
				this.scrollRect = transform.GetComponent<ScrollRect>();
			}
			if (this.scrollRect == null) {
				Debug.LogError("You have to attatch a ScrollRect to use this class.");
			}
		}

		/// <summary>
		/// Parent is set with worldPositionStays false, so the new content keeps local default
		/// values under the view.
		/// </summary>
		protected virtual RectTransform CreateContentRectTransform() {
			var go = new GameObject();
			go.name = "Content";
			var rt = go.AddComponent<RectTransform>();
			rt.SetParent(transform, false);
			return rt;
		}
		
		/// <summary>
		/// Position is checked before visibility, so listeners of PositionUpdating see the new
		/// position in the same frame in which items are refreshed.
		/// </summary>
		private void LateUpdate() {
			if (NeedUpdatePosition()) {
				UpdatePosition();
			}
			if (NeedUpdateVisiblity()) {
				UpdateItemVisiblity(ScrollViewUpdateState.Move);
			}
		}

		private bool NeedUpdatePosition() {
			if (ContentRectTransform == null) {
				return false;
			}

			// Any axis counts here, even one the ScrollRect does not scroll.
			return ((previousUpdatedPositionContentPosition - ContentRectTransform.anchoredPosition).sqrMagnitude > SavingScrollView.ZeroSquareDistance);
		}

		private bool NeedUpdateVisiblity() {
			if (ContentRectTransform == null) {
				return false;
			}

			// Only axes the ScrollRect scrolls are checked, so drift on a locked axis never
			// triggers a refresh.
			if (ScrollRect.horizontal) {
				if (Mathf.Abs(previousUpdatedVisiblityContentPosition.x - ContentRectTransform.anchoredPosition.x) > HorizontalVisiblityUpdateDifference) {
					return true;
				}
			}

			if (ScrollRect.vertical) {
				if (Mathf.Abs(previousUpdatedVisiblityContentPosition.y - ContentRectTransform.anchoredPosition.y) > VerticalVisiblityUpdateDifference) {
					return true;
				}
			}

			return false;
		}

		public void UpdatePosition() {
			if (ContentRectTransform == null) {
				return;
			}

			// Saved before the ScrollRect check so a missing ScrollRect does not make LateUpdate
			// retry every frame.
			previousUpdatedPositionContentPosition = ContentRectTransform.anchoredPosition;

			if (scrollRect == null) {
				return;
			}

			if (PositionUpdating != null) {
				PositionUpdating(scrollRect.horizontalNormalizedPosition, scrollRect.verticalNormalizedPosition);
			}
		}

		public float HorizontalPosition {
			get {
				// Without a ScrollRect the position reads as 0.5 and writes are dropped.
				return scrollRect == null ? 0.5f : scrollRect.horizontalNormalizedPosition;
			}
			set {
				if (scrollRect != null) {
					scrollRect.horizontalNormalizedPosition = value;
				}
			}
		}

		public float VerticalPosition {
			get {
				return scrollRect == null ? 0.5f : scrollRect.verticalNormalizedPosition;
			}
			set {
				if (scrollRect != null) {
					scrollRect.verticalNormalizedPosition = value;
				}
			}
		}

		/// <summary>
		/// Viewport width divided by the scrollable overflow, which is the normalized distance of
		/// one viewport-wide page; e.g. viewport 800 and content 2400 give 800 / 1600 = 0.5.
		/// </summary>
		public float HorizontalPageRatio {
			get {
				if (ContentRectTransform == null) {
					return 1f;
				}

				var ownerWidth = (this.transform as RectTransform).rect.width;

				// Equal widths would divide by zero, so one page is reported as the whole range.
				if (ContentRectTransform.rect.width == ownerWidth) {
					return 1f;
				}

				return ownerWidth / (ContentRectTransform.rect.width - ownerWidth);
			}
		}

		public float VerticalPageRatio {
			get {
				if (ContentRectTransform == null) {
					return 1f;
				}

				var ownerHeight = (this.transform as RectTransform).rect.height;

				if (ContentRectTransform.rect.height == ownerHeight) {
					return 1f;
				}

				return ownerHeight / (ContentRectTransform.rect.height - ownerHeight);
			}
		}

		public bool IsVisibleItem(long id) {
			if (idHolder == null) {
				return false;
			}

			return idHolder.Contains(id);
		}

		/// <summary>
		/// Can be called again to reload with new ids; each call replaces the id holder and
		/// recomputes size, position and items.
		/// </summary>
		public void Init(IEnumerable<long> idList, ScrollViewInitParameter parameter = null) {
			if (parameter == null) {
				parameter = ScrollViewInitParameter.Default;
			}

			// The holder has to exist first: SetContentSize, SetInitialContentRectPosition and the
			// visibility update all read its counts and ids.
			this.idHolder = ScrollViewIdHolder.Create(idList, directionToArrange, linedUpLimit);
			
			CheckComponents();

			storekeeper.PreInit();

			// Size is set before positioning because the initial position and its clamp limits
			// depend on the content rect.
			SetContentSize();
			SetInitialContentRectPosition(parameter);

			storekeeper.PostInit();

			// The first call reports FirstInit and later calls report NormalInit, so the
			// storekeeper can tell a fresh start from a reload.
			UpdateItemVisiblity(isFirstInitFinished ? ScrollViewUpdateState.NormalInit : ScrollViewUpdateState.FirstInit, parameter);

			this.isFirstInitFinished = true;

			SetEmptyScrollViewMessage(idList);
		}

		public void SetEmptyScrollViewMessage(RectTransform parent, string message) {
			this.emptyScrollViewMessageParent = parent;
			this.emptyScrollViewMessage = message;
		}

		private void SetEmptyScrollViewMessage(IEnumerable<long> idList) {
			if (this.emptyScrollViewMessageParent == null) {
				return;
			}

			// The message only works when a parent was given through the public overload before
			// Init. Its text is assigned only when the Text is first created; later calls just
			// switch it on or off.
			if (idList.Count() <= 0) {
				if (this.emptyScrollViewMessageText == null) {
					this.emptyScrollViewMessageText = CommonUIInstantiater.EmptyScrollViewMessage(this.emptyScrollViewMessageParent);
					this.emptyScrollViewMessageText.text = this.emptyScrollViewMessage;
				} else {
					this.emptyScrollViewMessageText.enabled = true;
				}
			} else {
				if (this.emptyScrollViewMessageText != null) {
					this.emptyScrollViewMessageText.enabled = false;
				}
			}
		}

		/// <summary>
		/// The position is saved after the storekeeper call, so the next drift check measures from
		/// the set just sent.
		/// </summary>
		protected void UpdateItemVisiblity(ScrollViewUpdateState state, ScrollViewInitParameter parameter = null) {
			storekeeper.UpdateScrollItems(EnumerateVisibleIds(), state, parameter);
			this.previousUpdatedVisiblityContentPosition = ContentRectTransform.anchoredPosition;
		}

		/// <summary>
		/// Turns the viewport edges, widened by the visibility margin, into offsets from the
		/// content's edges and divides them by the cell pitch to get a cell-index range. The left
		/// and bottom bounds also subtract one extra cell size, and all bounds subtract the leading
		/// margin. The result is a lazy sequence, so the holder is read when the storekeeper
		/// enumerates it.
		/// </summary>
		private IEnumerable<IndexedId> EnumerateVisibleIds() {
			var x1 = this.ViewRectTransform.rect.xMin + ContentRectTransform.rect.width / 2f - ContentRectTransform.anchoredPosition.x - HorizontalVisiblityMargin - itemWidth - leftMargin;
			// Vertical offsets grow upward while row indexes grow downward, so each offset-based
			// row number is flipped as VerticalCount - 1 - n; the bound from yMin therefore gives
			// the larger row index.
			var v1 = this.idHolder.VerticalCount - 1 - Mathf.FloorToInt((this.ViewRectTransform.rect.yMin + ContentRectTransform.rect.height / 2f - ContentRectTransform.anchoredPosition.y - VerticalVisiblityMargin - itemHeight - topMargin) / (this.verticalItemInterval + itemHeight));
			var x2 = this.ViewRectTransform.rect.xMax + ContentRectTransform.rect.width / 2f - ContentRectTransform.anchoredPosition.x + HorizontalVisiblityMargin - leftMargin;
			var v2 = this.idHolder.VerticalCount - 1 - Mathf.CeilToInt((this.ViewRectTransform.rect.yMax + ContentRectTransform.rect.height / 2f - ContentRectTransform.anchoredPosition.y + VerticalVisiblityMargin - topMargin) / (this.verticalItemInterval + itemHeight));
			// Example: a left offset of 500 with pitch 225 gives floor(2.22) = column 2.
			// Out-of-range results are clamped by GetIdsInRect.
			var h1 = Mathf.FloorToInt(x1 / (this.horizontalItemInterval + itemWidth));
			var h2 = Mathf.CeilToInt(x2 / (this.horizontalItemInterval + itemWidth));
			// v2 comes from the upper viewport edge and v1 from the lower one, so v2 is the
			// minimum row and v1 the maximum.
			return this.idHolder.GetIdsInRect(h1, v2, h2, v1);
		}

		protected void SetContentSize() {
			var size = CalcuateContentSize();
			var width = size.x;
			var height = size.y;
			
			if (this.scrollRect != null) {
				// The content is never smaller than the viewport, which keeps the clamp limits in
				// SetInitialContentRectPosition at zero or above and the page-ratio divisors
				// non-negative.
				width = Mathf.Max(this.ViewRectTransform.rect.width, width);
				height = Mathf.Max(this.ViewRectTransform.rect.height, height);
			}

			ContentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
			ContentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
			UpdateContentSize();
		}

		public void UpdateContentSize() {
			if (ContentRectTransform == null) {
				return;
			}
			if (ViewRectTransform == null) {
				return;
			}
			if (ContentSizeUpdating != null) {
				ContentSizeUpdating(ContentRectTransform.rect, ViewRectTransform.rect);
			}
		}

		/// <summary>
		/// Example: 5 ids arranged vertically with linedUpLimit 2 make 2 columns and 3 rows, so the
		/// width is 198·2 + 27 + 46 = 469 and the height is 244·3 + 31·2 + 46 = 840.
		/// </summary>
		private Vector2 CalcuateContentSize() {
			return new Vector2(
				itemWidth * this.idHolder.HorizontalCount + this.horizontalItemInterval * (this.idHolder.HorizontalCount - 1) + this.leftMargin + this.rightMargin,
				itemHeight * this.idHolder.VerticalCount + this.verticalItemInterval * (this.idHolder.VerticalCount - 1) + this.topMargin + this.bottomMargin
			);
		}

		protected void SetInitialContentRectPosition(ScrollViewInitParameter parameter) {
			if (ContentRectTransform == null) {
				return;
			}

			var x = ContentRectTransform.localPosition.x;
			var y = ContentRectTransform.localPosition.y;
			var ownerRect = this.ViewRectTransform.rect;
			var contentRect = ContentRectTransform.rect;

			// Without a usable initial id the content takes the extreme values the clamp below
			// allows: +xLimit horizontally and -yLimit vertically.
			if (!parameter.InitialId.HasValue || !idHolder.Contains(parameter.InitialId.Value)) {
				x = contentRect.width / 2f - ownerRect.width / 2f;
				y = -(contentRect.height / 2f - ownerRect.height / 2f);
			} else {
				var initialId = parameter.InitialId.Value;
				// Only the ids in the current visible window plus margins are searched, so an id
				// farther away leaves the content where it is.
				var idMap = EnumerateVisibleIds().FirstOrDefault(a => (a.Id == initialId));

				if (idMap == null) {
					// out of preset ids
				} else if (parameter.InitialPosition == InitialPosition.Top) {
					// Negating the cell's offset from the content centre moves that cell's centre
					// onto the parent's origin.
					var cellPosition = ScrollViewUtility.GetSitePosition(idMap, this);
					x = -cellPosition.x;
					y = -cellPosition.y ;
				} else {
					// Shifted from the Top case by half the viewport minus half a cell and the
					// leading margin.
					var cellPosition = ScrollViewUtility.GetSitePosition(idMap, this);
					x = -cellPosition.x + ownerRect.width / 2f - itemWidth / 2f - leftMargin;
					y = -cellPosition.y + ownerRect.height / 2f - itemHeight / 2f - topMargin;
				}
			}

			// The clamp keeps the content covering the viewport. When the content is no larger
			// than the viewport both limits are 0, so the position becomes 0.
			var xLimit = (contentRect.width - ownerRect.width) / 2f;
			var yLimit = (contentRect.height - ownerRect.height) / 2f;

			if (x > xLimit) {
				x = xLimit;
			} else if (x < -xLimit) {
				x = -xLimit;
			}
			if (y > yLimit) {
				y = yLimit;
			} else if (y < -yLimit) {
				y = -yLimit;
			}

			ContentRectTransform.localPosition = new Vector3(x, y, 0f);
		}
	}
}
