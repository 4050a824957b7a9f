/*
 * Targets the skill's own caster as a unit, without applying Filter. A caster that is not a Unit
 * is logged as an error and yields an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class SelfUnitTarget : UnitTarget
	{
		public override List<Unit> GetTarget(List<Square> validSquares)
		{
			if (!(this.caster.Caster is Unit u))
			{
				Debug.LogError("SelfUnitTarget couldn't get target, because self is not a Unit!");
				return new List<Unit>();
			}
			
			return new List<Unit>() {u};
		}
	}
}
