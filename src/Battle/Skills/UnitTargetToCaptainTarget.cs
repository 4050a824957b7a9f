/*
 * Runs a unit targeter, keeps only captain units, and maps each to its captain. Each captain must
 * then pass this targeter's own filter, including the side and weapon settings. The result keeps
 * the unit targeter's order.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class UnitTargetToCaptainTarget : CaptainTarget
	{
		public UnitTarget unitTarget;

		public override List<Captain> GetTarget(List<Square> validSquares)
		{
			List<Unit> targets = this.unitTarget.GetTarget(validSquares);
			List<Captain> ret = new List<Captain>();

			for (int i = 0; i < targets.Count; i++)
			{
				Unit u = targets[i];
				if (!u.IsCaptainUnit) continue;
				
				Captain c = u.AsCaptainUnit.captain;
				if (this.Filter(c, validSquares)) ret.Add(c);
			}

			return ret;
		}
	}
}
