/*
 * Targets a fixed list of board locations written from the left player's view. For the right
 * player each location is turned 180 degrees by mirroring both axes. The shape ignores the
 * caster's position, so the inverse returns every normal square.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class FreeShape : ShapeByS<FreeShape.FreeShapeShape>
    {
        [Serializable]
        public class Location
        {
            public int x;
            public int y;
        }
        public class FreeShapeShape : Shape.ShapeShapeWithVisualCenter
        {

        }
        public List<Location> locations;

        public override ShapeResponse<FreeShape.FreeShapeShape> GetShape()
        {
            ShapeResponse<FreeShapeShape> ret = new ShapeResponse<FreeShapeShape>();
            foreach (Location loc in locations)
            {
                int x = loc.x;
                int y = loc.y;
                if (!caster.Player.IsLeft)
                {
                    // With Width 8 and Height 6, location (1, 2) becomes (6, 3).
                    x = caster.Field.Width - 1 - x;
                    y = caster.Field.Height - 1 - y;
                }
                // A location with no normal square is logged as an error and left out of the
                // shape.
                var normalSquare = caster.Field.GetNormalSquare(x, y);
                if (normalSquare != null)
                    ret.squares.Add(normalSquare);
                else
                    Debug.LogErrorFormat("bad location ({0},{1})", x, y);
            }
            ret.shape.visualCenter = caster.Field.VisualCenter;
            return ret;
        }

        public override List<Square> GetSquaresInverse(Square target)
        {
            return caster.Field.AllNormalSquares;
        }

        public override bool CasterIsPivot
        {
            get { return false; }
        }
    }
}
