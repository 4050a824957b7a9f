/*
 * Picks one captain by health, either lowest or highest. The value is either the current Health or
 * CalculateMaxHealth. Tied leaders are kept and one of them is drawn at random. The method returns
 * an empty list when no captain passes the filter, and otherwise exactly one captain.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class CaptainTargetByHealth : CaptainTarget
	{
		public CaptainHealthAmount amount;
		public CaptainHealthType type;

		public enum CaptainHealthType
		{
			Remaining,
			Max
		}

		public enum CaptainHealthAmount
		{
			Lowest,
			Highest
		}

		public override List<Captain> GetTarget(List<Square> validSquares)
		{
			List<Captain> list = this.AllCaptainsFiltered(validSquares);
			if (list.Empty()) return list;
			
			// Only the list that matches amount is filled, and the final return indexes that same
			// list.
			List<Captain> smallest = new List<Captain>();
			List<Captain> biggest = new List<Captain>();
			
			for (int i = 0; i < list.Count; i++)
			{
				if (this.type == CaptainHealthType.Remaining)
				{
					if (this.amount == CaptainHealthAmount.Lowest)
					{
						// The equal case is appended before the strict case clears the list. For
						// example, with Lowest and Remaining and health values 10, 4, 4, 9 the
						// leaders end as the two captains with 4.
						if (smallest.Count != 0 && (list[i].Health) == smallest[0].Health)
						{
							smallest.Add(list[i]);
						}

						if (smallest.Empty() || (list[i].Health) < smallest[0].Health)
						{
							smallest.Clear();
							smallest.Add(list[i]);
						}
					}

					if (this.amount == CaptainHealthAmount.Highest)
					{
						if (biggest.Count != 0 && (list[i].Health) == biggest[0].Health)
						{
							biggest.Add(list[i]);
						}

						if (biggest.Empty() || (list[i].Health) > biggest[0].Health)
						{
							biggest.Clear();
							biggest.Add(list[i]);
						}
					}
				}
				else if (this.type == CaptainHealthType.Max)
				{
					if (this.amount == CaptainHealthAmount.Lowest)
					{
						// Max health is recalculated for both sides on each comparison rather than
						// cached.
						if (smallest.Count != 0 && (list[i].CalculateMaxHealth()) == smallest[0].CalculateMaxHealth())
						{
							smallest.Add(list[i]);
						}

						if (smallest.Empty() || (list[i].CalculateMaxHealth()) < smallest[0].CalculateMaxHealth())
						{
							smallest.Clear();
							smallest.Add(list[i]);
						}
					}

					if (this.amount == CaptainHealthAmount.Highest)
					{
						if (biggest.Count != 0 && (list[i].CalculateMaxHealth()) == biggest[0].CalculateMaxHealth())
						{
							biggest.Add(list[i]);
						}

						if (biggest.Empty() || (list[i].CalculateMaxHealth()) > biggest[0].CalculateMaxHealth())
						{
							biggest.Clear();
							biggest.Add(list[i]);
						}
					}
				}

			}

			// The random draw chooses among equally ranked captains. It never returns more than
			// one.
			if (this.amount == CaptainHealthAmount.Lowest) return new List<Captain>() {smallest[this.Singletons.random.Range(0, smallest.Count)]};

			return new List<Captain>() {biggest[this.Singletons.random.Range(0, biggest.Count)]};
		}
	}
}
