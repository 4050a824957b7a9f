/*
 * Holds the result of a shape: its squares, plus, in the generic form, a shape-specific payload.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class ShapeResponse
	{
		public List<Square> squares = new List<Square>();
	}

	public class ShapeResponse<TShapeShape> : ShapeResponse where TShapeShape : Shape.ShapeShape, new()
	{
		/// <summary>
		/// The new() constraint lets every response start with an empty payload, so builders can
		/// add to it at once.
		/// </summary>
		public TShapeShape shape = new TShapeShape();
	}
}
