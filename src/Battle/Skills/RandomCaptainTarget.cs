using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	/// <summary>
	/// Picks up to count distinct living captains at random.
	/// </summary>
	public class RandomCaptainTarget : CaptainTarget
	{
		// how many should me selected (at most)
		// e.g. 1 of the N possible ones
		
		// especially when this targeter is combined with another, it makes sense to have a count on how many we choose
		// (e.g 1 Random of the ones with low hp, to heal)
		[SerializeField] private int count;
		
		public override List<Captain> GetTarget(List<Square> validSquares)
		{
			List<Captain> list = this.AllCaptainsFiltered(validSquares);
			// With no more candidates than count, all of them come back unshuffled; a count of
			// zero or less also lands here.
			if (list.Count <= this.count) return list;

			List<Captain> ret = new List<Captain>();

			// Draws are retried on duplicates. This ends because the list holds more than count
			// candidates.
			while (ret.Count < this.count)
			{
				Captain cur = list[this.Singletons.random.Range(0, list.Count)];
				if (!ret.Contains(cur)) ret.Add(cur);
			}

			return ret;
		}
	}
}
