/*
 * Base for skill area shapes. A shape reports its covered squares and, inversely, the squares from
 * which it would reach a given target. Shape<T> derives GetShapeSquares from the full GetShape
 * response. ShapeByS fixes that response to ShapeResponse carrying a typed shape payload.
 * Singletons and Field are reached through the owning Skill, so caster must be set first.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public abstract class Shape : MonoBehaviour
	{
		public Skill caster;

		public abstract List<Square> GetSquaresInverse(Square target);
		
		public abstract bool CasterIsPivot { get; }
		
		public Singletons Singletons => this.caster.Singletons;

		public List<Square> GetSquaresInverse(Square.SquareLoc target)
		{
			// A location with no normal square yields an empty list instead of calling the Square
			// overload with null.
			Square square = this.caster.Field.GetNormalSquare(target);
			if (square == null) return new List<Square>();

			return this.GetSquaresInverse(square);
		}

		public abstract List<Square> GetShapeSquares();

		public abstract class ShapeShape { }

		public abstract class ShapeShapeWithVisualCenter : ShapeShape
		{
			public Vector3 visualCenter;
		}
	}

	public abstract class Shape<TShapeResponse> : Shape where TShapeResponse : ShapeResponse
	{
		public abstract TShapeResponse GetShape();

		public override List<Square> GetShapeSquares()
		{
			// The whole shape response is built, payload included, only for its squares.
			return this.GetShape().squares;
		}
	}

	public abstract class ShapeByS<TShapeShape> : Shape<ShapeResponse<TShapeShape>> where TShapeShape : Shape.ShapeShape, new()
	{

	}
}
