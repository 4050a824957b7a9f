/*
 * Selects every captain, from one camp or both, that passes the filter inherited from
 * CaptainTarget.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class AllCaptainTarget : CaptainTarget
	{
		public override List<Captain> GetTarget(List<Square> validSquares)
		{
			return this.AllCaptainsFiltered(validSquares);
		}
	}
}
