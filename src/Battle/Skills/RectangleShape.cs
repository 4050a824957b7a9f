/*
 * Builds a width by height block of normal squares, offset by (left, bottom) from the pivot given
 * by the RectanglePivot component and mirrored on both axes for the right player. The response
 * records the block's lower-left corner and size in board coordinates, plus a visual center at its
 * middle. When the caster is the pivot, the inverse path reflects the block around the target.
 * Otherwise it returns all squares or none, depending on whether the current block holds the
 * target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    [RequireComponent(typeof(Belretec.Battle.Skills.RectanglePivot))]
    public class RectangleShape : ShapeByS<RectangleShape.RectangleShapeShape>
    {
        public class RectanglePivot
        {
            public Square.SquareLoc pivotSquare;
            public RectanglePivot(Square.SquareLoc pivotSquare)
            {
                this.pivotSquare = pivotSquare;
            }
        }
        public class RectangleShapeShape : Shape.ShapeShapeWithVisualCenter
        {
            public int left;
            public int bottom;
            public int width;
            public int height;
        }

        public int left;
        public int bottom;
        public int width;
        public int height;
        public Belretec.Battle.Skills.RectanglePivot pivot;
        public override ShapeResponse<RectangleShape.RectangleShapeShape> GetShape()
        {
            var pivot = this.pivot.GetPivot();
            var response = new ShapeResponse<RectangleShapeShape>();
            // A unit pivot with no unit to stand on gives no pivot, and the shape holds no square.
            if (pivot == null)
                return response;
            bool inverted = caster.Player == Singletons.players.RightPlayer;
            response.shape.width = width;
            response.shape.height = height;
            if (!inverted)
            {
                response.shape.left = pivot.pivotSquare.x + left;
                response.shape.bottom = pivot.pivotSquare.y + bottom;
            }
            else
            {
                // Mirrored squares run downward from the pivot, so the lower-left corner is the
                // far end: pivot x 7, left 1, width 3 covers x 6, 5, 4 and records left 4.
                response.shape.left = pivot.pivotSquare.x - left - (width - 1);
                response.shape.bottom = pivot.pivotSquare.y - bottom - (height - 1);
            }
            for (int i = 0; i < width; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    Square square = null;
                    if (!inverted)
                        square = caster.Field.GetNormalSquare(pivot.pivotSquare.x + left + i, pivot.pivotSquare.y + bottom + j);
                    else
                        square = caster.Field.GetNormalSquare(pivot.pivotSquare.x - left - i, pivot.pivotSquare.y - bottom - j);

                    // Off-field positions are skipped, but the recorded corner and size still
                    // describe the full block.
                    if (square == null)
                        continue;
                    response.squares.Add(square);
                }
            }
            // The center is the middle of the full block, which can lie outside the field when the
            // block is clipped.
            response.shape.visualCenter =
                caster.Field.GetNormalSquare(0, 0).transform.position
                + caster.Field.VisualRotation * Vector3.right * Square.Width(Singletons) * (response.shape.left + (response.shape.width - 1) / (float)2)
                + caster.Field.VisualRotation * Vector3.forward * Square.Height(Singletons) * (response.shape.bottom + (response.shape.height - 1) / (float)2);
            return response;
        }

        public override bool CasterIsPivot
        {
            get { return pivot.type == Belretec.Battle.Skills.RectanglePivot.PivotType.CenteredOnCaster; }
        }

        public override List<Square> GetSquaresInverse(Square target)
        {
            if (CasterIsPivot && pivot.type != Belretec.Battle.Skills.RectanglePivot.PivotType.Unit)
            {
                List<Square> ret = new List<Square>();
                // True when exactly one of these holds: the caster is the right player, or the
                // target's owner is not the caster's player.
                bool inverted = (caster.Player == Singletons.players.RightPlayer) != (target.Owner != caster.Player);
                // Lists the squares a pivot could occupy for the block to cover the target. Target
                // x 3 with left 1 and width 2, not inverted, gives x 5 and then 4.
                for (int i = 1; i <= width; i++)
                    for (int j = 1; j <= height; j++)
                    {
                        Square square = null;
                        if (!inverted)
                            square = caster.Field.GetNormalSquare(target.location.x + left + width - i, target.location.y + bottom + height - j);
                        else
                            square = caster.Field.GetNormalSquare(target.location.x - left - width + i, target.location.y - bottom - height + j);
                        if (square == null)
                            continue;
                        ret.Add(square);
                    }
                return ret;
            }
            else
            {
                // Otherwise the current block is computed once: every normal square is returned if
                // it contains the target, none if not.
                bool isRelevant = GetShape().squares.Contains(target);
                return isRelevant ? caster.Field.AllNormalSquares : new List<Square>();
            }
        }
    }
}
