/*
 * Collects every normal square within Manhattan distance radius of a pivot square taken from the
 * RectanglePivot component. The diamond is symmetric and ignores the player's side, so the inverse
 * is the same diamond built around the target's location.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Belretec.Battle.Skills
{
    [RequireComponent(typeof(RectanglePivot))]
    public class DiamondShape : ShapeByS<DiamondShape.DiamondShapeShape>
    {
        public class DiamondShapeShape : Shape.ShapeShapeWithVisualCenter
        {
            public int radius;
            public Square.SquareLoc pivotSquare;
        }

        public int radius;
        public RectanglePivot pivot;

        public override ShapeResponse<DiamondShape.DiamondShapeShape> GetShape()
        {
            var pivot = this.pivot.GetPivot().pivotSquare;
            return GetShape(pivot);
        }
        private ShapeResponse<DiamondShapeShape> GetShape(Square.SquareLoc pivot)
        {
            ShapeResponse<DiamondShapeShape> response = new ShapeResponse<DiamondShapeShape>();
            response.shape.pivotSquare = pivot;
            response.shape.radius = radius;
            // The pivot must be a normal square, because its transform supplies the visual center.
            response.shape.visualCenter = caster.Field.GetNormalSquare(pivot).transform.position;
            // i and j are the horizontal and vertical distances, with i + j never above radius.
            // Each pair is mirrored into the other quadrants, and the zero checks keep squares on
            // the axes from being added twice. Radius 1 gives 5 squares.
            for (int i = 0; i <= radius; i++)
                for (int j = 0; j <= radius - i; j++)
                {
                    AddHelper(pivot.x + i, pivot.y + j, response.squares);
                    if (j != 0)
                        AddHelper(pivot.x + i, pivot.y - j, response.squares);
                    if (i != 0)
                        AddHelper(pivot.x - i, pivot.y + j, response.squares);
                    if (i != 0 && j != 0)
                        AddHelper(pivot.x - i, pivot.y - j, response.squares);
                }
            return response;

        }

        /// <summary>
        /// Positions with no normal square, such as those off the field, are silently skipped.
        /// </summary>
        private void AddHelper(int x, int y, List<Square> squares)
        {
            Square add = caster.Field.GetNormalSquare(new Square.SquareLoc(x, y));
            if (add != null)
                squares.Add(add);
        }

        public override bool CasterIsPivot
        {
            get { return pivot.type == RectanglePivot.PivotType.CenteredOnCaster; }
        }

        public override List<Square> GetSquaresInverse(Square target)
        {
            return GetShape(target.location).squares;
        }
    }
}
