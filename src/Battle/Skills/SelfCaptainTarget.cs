/*
 * Targets the skill's own caster as a captain, without running Filter. If the caster is not a
 * Captain, it logs an error and returns an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class SelfCaptainTarget : CaptainTarget
	{
		public override List<Captain> GetTarget(List<Square> validSquares)
		{
			if (!(this.caster.Caster is Captain c))
			{
				Debug.LogError("SelfCaptainTarget couldn't get target, because self is not a Captain!");
				return new List<Captain>();
			}
			
			return new List<Captain>() {c};
		}
	}
}
