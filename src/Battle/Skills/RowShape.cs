/*
 * Builds a shape made of whole board rows placed at offsets from a pivot row, and mirrors those
 * offsets when the caster belongs to the right player. GetShape lists the rows that fall on the
 * field, their normal squares, and a world-space visual center. GetSquaresInverse answers the
 * reverse question: from which squares would a cast cover the given target square.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Belretec.Battle.Skills
{
	/// <summary>
	/// The component's type is written fully qualified because, inside RowShape, the bare name
	/// RowPivot refers to the nested class below.
	/// </summary>
	[RequireComponent(typeof(Belretec.Battle.Skills.RowPivot))]
	public class RowShape : ShapeByS<RowShape.RowShapeShape>
	{
		/// <summary>
		/// Row offsets from the pivot, measured towards the opponent for the left player and
		/// mirrored for the right player.
		/// </summary>
		public int[] rows;

		public Belretec.Battle.Skills.RowPivot pivot;

		public override bool CasterIsPivot { get { return this.pivot.type == Belretec.Battle.Skills.RowPivot.PivotType.CenteredOnCaster; } }

		public override List<Square> GetSquaresInverse(Square target)
		{
			// When the pivot does not follow the caster, the area is the same from anywhere.
			// Either every normal square reaches the target, or none does.
			if (!this.CasterIsPivot)
			{
				bool trueIfContains = this.GetShape().squares.Contains(target);
				if (!trueIfContains) return new List<Square>();
				
				return this.caster.Field.AllNormalSquares;
			}

			List<Square> returnedSquares = new List<Square>();
			
			// `==` and `!=` bind tighter than `^`, so this reads as (caster is right player) XOR
			// (target not owned by caster). The direction therefore flips both for right-side
			// casters and for targets on the other side.
			bool invert = this.Singletons.players.RightPlayer == this.caster.Player ^ target.Owner != this.caster.Player;
			
			for (int i = 0; i < this.rows.Length; i++)
			{
				int row = -1;
				if (!invert)
				{
					// The offset is subtracted here because this undoes GetShape's addition. For
					// example, with rows {1,2} a target at y=5 that is not inverted is reached
					// from pivot rows 4 and 3.
					row = target.location.y - this.rows[i];
				}
				else
				{
					row = target.location.y + this.rows[i];
				}

				// Pivot rows that would fall off the board are skipped rather than clamped.
				if (row < 0 || row >= this.caster.Field.Height) continue;

				for (int col = 0; col < this.caster.Field.Width; col++)
				{
					Square square = this.caster.Field.GetNormalSquare(col, row);
					if (square != null) returnedSquares.Add(square);
				}
			}

			return returnedSquares;
		}

		public override ShapeResponse<RowShapeShape> GetShape()
		{
			// This local is the nested RowShape.RowPivot returned by the component, and it hides
			// the field of the same name for the rest of the method.
			RowPivot pivot = this.pivot.GetPivot();

			ShapeResponse<RowShapeShape> ret = new ShapeResponse<RowShapeShape>();
			
			bool invert = this.Singletons.players.RightPlayer == this.caster.Player;

			int minRow = int.MaxValue;
			int maxRow = int.MinValue;

			for (int i = 0; i < this.rows.Length; i++)
			{
				int row = -1;
				if (!invert)
				{
					// For example, with pivotRow 3 and rows {0,1} the left player gets rows 3 and
					// 4, and the right player gets rows 3 and 2.
					row = pivot.pivotRow + this.rows[i];
				}
				else
				{
					row = pivot.pivotRow - this.rows[i];
				}
				
				// The minimum and maximum are taken before the bounds check, so rows off the board
				// still shift the visual center.
				if (row < minRow) minRow = row;
				if (row > maxRow) maxRow = row;
				
				if (row < 0 || row >= this.caster.Field.Height) continue;
				
				ret.shape.rows.Add(row);

				for (int col = 0; col < this.caster.Field.Width; col++)
				{
					Square square = this.caster.Field.GetNormalSquare(col, row);
					if (square != null) ret.squares.Add(square);
				}
			}

			// The center starts at square (0,0). It moves right by half the field width in squares
			// and forward to the middle of the row span. For example, a width of 5 gives 2 squares
			// across, and rows 3 to 4 give 3.5 squares forward.
			Vector3 placePosition = this.caster.Field.GetNormalSquare(0, 0).transform.position
			                        + this.caster.Field.VisualRotation * Vector3.right   * Square.Width(this.Singletons)  * ((this.caster.Field.Width - 1) / 2f)
			                        + this.caster.Field.VisualRotation * Vector3.forward * Square.Height(this.Singletons) * (minRow + (maxRow - minRow) / 2f);

			ret.shape.visualCenter = placePosition;

			return ret;
		}

		public class RowPivot
		{
			/// <summary>
			/// The board row the shape is measured from, in the same y units as Square locations.
			/// </summary>
			public int pivotRow;

			public RowPivot(int pivotRow)
			{
				this.pivotRow = pivotRow;
			}
		}
		
		public class RowShapeShape : ShapeShapeWithVisualCenter
		{
			/// <summary>
			/// Only the rows that fall on the field, in the order of the offsets in rows.
			/// </summary>
			public List<int> rows = new List<int>();
		}
	}
}
