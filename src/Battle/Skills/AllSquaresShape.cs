/*
 * Targets every normal square of the caster's field. The shape never depends on a pivot, so the
 * inverse lookup also returns every normal square for any target.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belretec.Battle.Skills
{
    public class AllSquaresShape : Shape<ShapeResponse>
    {
        public override ShapeResponse GetShape()
        {
            ShapeResponse response = new ShapeResponse();
            response.squares = caster.Field.AllNormalSquares;
            return response;
        }

        public override bool CasterIsPivot
        {
            get { return false; }
        }

        public override List<Square> GetSquaresInverse(Square target)
        {
            return caster.Field.AllNormalSquares;
        }
    }
}
