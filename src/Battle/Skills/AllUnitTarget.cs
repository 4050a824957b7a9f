/*
 * Collects the unit standing on each valid square and keeps those that pass UnitTarget's filter.
 * The result follows the order of the squares.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class AllUnitTarget : UnitTarget
	{
		public override List<Unit> GetTarget(List<Square> validSquares)
		{
			List<Unit> ret = new List<Unit>();

			for (int i = 0; i < validSquares.Count; i++)
			{
				Unit u = validSquares[i].unit;
				// Empty squares have a null unit and are skipped before Filter runs, because
				// Filter reads the unit's fields.
				if (u != null && this.Filter(u, validSquares)) ret.Add(u);
			}

			return ret;
		}
	}
}
