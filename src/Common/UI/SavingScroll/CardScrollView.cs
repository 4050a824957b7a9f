/*
 * Fits the number of items per line to the view's current size: rows from the height when
 * arranging horizontally, columns from the width otherwise. Both results go into linedUpLimit.
 */
using UnityEngine;

namespace Belretec.Common.UI.SavingScroll
{
	public class CardScrollView : AutoMoveScrollView
	{
		void ResetRowCount()
		{
			// Example: a height of 1000 with margins of 50 and 50 and an item height of 200 gives
			// floor(900 / 200) = 4 rows. Any result below 1 is raised to 1.
			var height = ViewRectTransform.rect.height - topMargin - bottomMargin;
			var rowMaxBasedOnHeight = Mathf.FloorToInt(height / itemHeight);
			if (rowMaxBasedOnHeight < 1) {
				rowMaxBasedOnHeight = 1;
			}
			linedUpLimit = rowMaxBasedOnHeight;
		}

		void ResetColumnCount()
		{
			var width = ViewRectTransform.rect.width - leftMargin - rightMargin;
			var columnMaxBasedOnWidth = Mathf.FloorToInt(width / itemWidth);
			if (columnMaxBasedOnWidth < 1) {
				columnMaxBasedOnWidth = 1;
			}
			linedUpLimit = columnMaxBasedOnWidth;
		}

		/// <summary>表示可能な行数 or 列数 を再設定する</summary>
		public void ResetLineCount()
		{
			var isDirectionHorizontal = (directionToArrange == SavingScrollView.Axis.Horizontal);
			if (isDirectionHorizontal) {
				ResetRowCount();
			}
			else {
				ResetColumnCount();
			}
		}

	}
}
