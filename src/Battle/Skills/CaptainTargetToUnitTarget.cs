/*
 * Runs a captain targeter and converts each captain it returns into that captain's unit. Captains
 * whose Unit is not a CaptainUnit are dropped, as are units that fail this UnitTarget's own
 * filter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class CaptainTargetToUnitTarget : UnitTarget
	{
		public CaptainTarget captainTarget;

		public override List<Unit> GetTarget(List<Square> validSquares)
		{
			List<Captain> captainTargets = this.captainTarget.GetTarget(validSquares);
			List<Unit> ret = new List<Unit>();

			for (int i = 0; i < captainTargets.Count; i++)
			{
				Captain c = captainTargets[i];
				if (c.Unit is CaptainUnit cU && this.Filter(cU, validSquares))
					ret.Add(cU);
			}

			return ret;
		}
	}
}
