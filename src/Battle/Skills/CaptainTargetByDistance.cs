/*
 * Picks one captain by its distance from a single pivot square, either the nearest or the
 * farthest. The caster's own captain is always excluded. Distances within faultTolerance of the
 * current best count as a tie, and one tied captain is drawn at random. If nothing qualifies, the
 * result is empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	[RequireComponent(typeof(OneSquarePivot))]
	public class CaptainTargetByDistance : CaptainTarget
	{
		/// <summary>
		/// Two distances that differ by no more than this amount count as equal, so rounding in the
		/// float distance does not split ties.
		/// </summary>
		private const float faultTolerance = 0.01f;
		public CaptainDistanceAmount amount;

		public OneSquarePivot pivot;

		public enum CaptainDistanceAmount
		{
			Lowest,
			Highest
		}

		public override List<Captain> GetTarget(List<Square> validSquares)
		{
			List<Captain> list = this.AllCaptainsFiltered(validSquares);
			
			// The caster is removed before the empty check, so a list that held only the caster
			// returns empty.
			if (this.caster.Caster is Captain ) list.Remove(this.caster.Caster as Captain);
			if (list.Empty()) return list;
			
			Square.SquareLoc pivotPosition = pivot.GetPivot();

			List<Captain> smallest = new List<Captain>();
			// The starting scores are never compared in practice: each branch first fills its list
			// through the Empty() test, which sets a real score.
			float smallestScore = float.MaxValue;
			
			List<Captain> biggest = new List<Captain>();
			float biggestScore = float.MinValue;
			
			
			for (int i = 0; i < list.Count; i++)
			{
				// Every captain here has already passed Filter, and the captain's unit square is
				// read directly for the distance.
				float dist = Square.SquareLoc.Distance(list[i].Unit.Square.location, pivotPosition);

				if (this.amount == CaptainDistanceAmount.Lowest)
				{
					// Ties are measured against the score recorded when the leader list was last
					// reset, not against the latest entrant. For example, with Lowest and
					// distances 2.0, 2.005, 1.0 the list becomes [2.0], then [2.0, 2.005], then
					// [1.0] with score 1.0.
					if (smallest.Count != 0 && (dist).CompareWithTolerance(smallestScore, CaptainTargetByDistance.faultTolerance) == 0)
					{
						smallest.Add(list[i]);
					}

					if (smallest.Empty() || dist.CompareWithTolerance(smallestScore, CaptainTargetByDistance.faultTolerance) < 0)
					{
						smallest.Clear();
						smallest.Add(list[i]);
						smallestScore = dist;
					}
				}

				if (this.amount == CaptainDistanceAmount.Highest)
				{
					if (biggest.Count != 0 && (dist).CompareWithTolerance(biggestScore, CaptainTargetByDistance.faultTolerance) == 0)
					{
						biggest.Add(list[i]);
					}

					if (biggest.Empty() || (dist).CompareWithTolerance(biggestScore, CaptainTargetByDistance.faultTolerance) > 0)
					{
						biggest.Clear();
						biggest.Add(list[i]);
						biggestScore = dist;
					}
				}
			}
			
			if (this.amount == CaptainDistanceAmount.Lowest) return new List<Captain>() {smallest[this.Singletons.random.Range(0, smallest.Count)]};

			return new List<Captain>() {biggest[this.Singletons.random.Range(0, biggest.Count)]};
		}
	}
}
