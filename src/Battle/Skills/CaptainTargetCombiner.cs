/*
 * Merges the captains returned by several child targeters, in the order the children are listed,
 * and drops duplicates. Each result is then filtered again with this combiner's own side, square
 * and weapon settings. A captain that a child accepted can therefore still be removed here.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class CaptainTargetCombiner : CaptainTarget
	{
		public CaptainTarget[] targets;

		public override List<Captain> GetTarget(List<Square> validSquares)
		{
			List<Captain> ret = new List<Captain>();

			for (int i = 0; i < this.targets.Length; i++)
			{
				List<Captain> cur = this.targets[i].GetTarget(validSquares);

				for (int j = 0; j < cur.Count; j++)
				{
					Captain cap = cur[j];

					if (!ret.Contains(cap) && this.Filter(cap, validSquares)) ret.Add(cap);
				}
			}

			return ret;
		}
	}
}
