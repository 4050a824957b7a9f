/*
 * Stores the ids in list order and maps grid cells to list indexes, filling columns first for
 * horizontal arrangement and rows first for vertical. GetIdsInRect clamps a cell range to the grid
 * and yields only cells that hold an id. ScrollViewUtility turns a cell into a position relative
 * to the content centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll {

	public abstract class ScrollViewIdHolder {
		protected List<long> idList;

		public ScrollViewIdHolder(IEnumerable<long> ids, int linedUpLimit) {
			// The ids are copied into a list; Contains searches that list one entry at a time.
			this.idList = ids.ToList();
		}

		public static ScrollViewIdHolder Create(IEnumerable<long> ids, SavingScrollView.Axis directionToArrange, int linedUpLimit) {
			if (directionToArrange == SavingScrollView.Axis.Horizontal) {
				return new ScrollViewIdHolderHorizontal(ids, linedUpLimit);
			}

			return new ScrollViewIdHolderVertical(ids, linedUpLimit);
		}

		public int HorizontalCount { get; protected set; }
		public int VerticalCount { get; protected set; }

		public bool Contains(long id) {
			return this.idList.Contains(id);
		}

		/// <summary>
		/// Yields cells column by column within the clamped range. Cells past the last id in a
		/// partly filled final line are skipped by the index check.
		/// </summary>
		public IEnumerable<IndexedId> GetIdsInRect(int horizontalIndexMin, int verticalIndexMin, int horizontalIndexMax, int verticalIndexMax) {
			var hMin = Mathf.Max(0, horizontalIndexMin);
			var vMin = Mathf.Max(0, verticalIndexMin);
			var hMax = Mathf.Min(this.HorizontalCount - 1, horizontalIndexMax);
			var vMax = Mathf.Min(this.VerticalCount - 1, verticalIndexMax);
			var count = this.idList.Count;
			for (int h = hMin; h <= hMax; h++) {
				for (int v = vMin; v <= vMax; v++) {
					var index = GetIndex(h, v);
					if (index < count) {
						var id = this.idList[index];
						yield return new IndexedId(id, h, v);
					}
				}
			}
		}

		protected abstract int GetIndex(int horizontalIndex, int verticalIndex);
	}

	public class ScrollViewIdHolderHorizontal : ScrollViewIdHolder {
		public ScrollViewIdHolderHorizontal(IEnumerable<long> ids, int linedUpLimit) : base(ids, linedUpLimit) {
			// Integer division truncates toward zero, so an empty list still gives (−1)/2 + 1 = 1
			// column; 5 ids with limit 2 give 3 columns of 2 rows, and cell (2,1) maps to index 5,
			// which is skipped.
			this.HorizontalCount = (this.idList.Count - 1) / linedUpLimit + 1;
			this.VerticalCount = linedUpLimit;
		}

		protected override int GetIndex(int horizontalIndex, int verticalIndex) {
			return horizontalIndex * this.VerticalCount + verticalIndex;
		}
	}

	public class ScrollViewIdHolderVertical : ScrollViewIdHolder {
		public ScrollViewIdHolderVertical(IEnumerable<long> ids, int linedUpLimit) : base(ids, linedUpLimit) {
			this.VerticalCount = (this.idList.Count - 1) / linedUpLimit + 1;
			this.HorizontalCount = linedUpLimit;
		}

		protected override int GetIndex(int horizontalIndex, int verticalIndex) {
			// Row-major: with 2 columns, cell (1,2) maps to index 2·2 + 1 = 5.
			return verticalIndex * this.HorizontalCount + horizontalIndex;
		}
	}

	public class IndexedId {
		public IndexedId(long id, int horizontalIndex, int verticalIndex) {
			this.Id = id;
			this.HorizontalIndex = horizontalIndex;
			this.VerticalIndex = verticalIndex;
		}

		public long Id { get; private set; }
		public int HorizontalIndex { get; private set; }
		public int VerticalIndex { get; private set; }
	}

	public static class ScrollViewUtility {
		/// <summary>
		/// Returns the cell centre relative to the content centre, with y pointing up. Example with
		/// the defaults: column 0 gives x = 23 + 99 − width/2.
		/// </summary>
		public static Vector2 GetSitePosition(IndexedId indexedId, SavingScrollView view) {
			var x = view.leftMargin + (view.itemWidth * (indexedId.HorizontalIndex + 0.5f)) + (view.horizontalItemInterval * indexedId.HorizontalIndex) - (view.ContentRectTransform.rect.width / 2f);
			var y = -(view.topMargin + (view.itemHeight * (indexedId.VerticalIndex + 0.5f)) + (view.verticalItemInterval * indexedId.VerticalIndex)) + (view.ContentRectTransform.rect.height / 2f);
			return new Vector2(x, y);
		}

		/// <summary>
		/// Time already spent in the current frame, measured as real time now minus the frame's
		/// unscaled start time, compared with the given budget.
		/// </summary>
		public static bool IsOverTime(float worksTimeSecond) {
			return ((Time.realtimeSinceStartup - Time.unscaledTime) >= worksTimeSecond);
		}
	}
}
