/*
 * Keeps the units on valid squares whose Color matches the colour the pivot supplies. The pivot is
 * asked once per call, and UnitTarget's filter still applies to each match.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	[RequireComponent(typeof(ColorPivot))]
	public class ColorUnitTarget : UnitTarget
	{
		public ColorPivot pivot;

		public override List<Unit> GetTarget(List<Square> validSquares)
		{
			Common.Enum.UnitColor wantedColor = this.pivot.GetPivot();
			
			List<Unit> ret = new List<Unit>();

			for (int i = 0; i < validSquares.Count; i++)
			{
				Unit u = validSquares[i].unit;
				if (u != null && u.Color == wantedColor && this.Filter(u, validSquares)) ret.Add(u);
			}

			return ret;
		}
	}
}
