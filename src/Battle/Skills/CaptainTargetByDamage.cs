/*
 * Picks a single captain by attack damage, either the lowest or the highest. The value is either
 * the base mean or the current mean, the second from CalculateMeanAttackDamage(false). All
 * filtered candidates are scanned while the tied leaders are kept in a list, and one of them is
 * drawn at random. If no captain passes the filter, an empty list is returned, so the result holds
 * zero or one captain.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public class CaptainTargetByDamage : CaptainTarget
	{
		/// <summary>
		/// Selects which extreme wins: Lowest fills smallest and Highest fills biggest. The other
		/// list stays empty.
		/// </summary>
		public CaptainDamageAmount amount;
		public CaptainDamageType type;

		// type = how
		public enum CaptainDamageType
		{
			Current,
			Base
		}

		// amount: which
		public enum CaptainDamageAmount
		{
			Lowest,
			Highest
		}

		public override List<Captain> GetTarget(List<Square> validSquares)
		{
			// The empty case returns here because the final indexing needs at least one leader.
			List<Captain> list = this.AllCaptainsFiltered(validSquares);
			if (list.Empty()) return list;

			List<Captain> smallest = new List<Captain>();
			List<Captain> biggest = new List<Captain>();
			
			for (int i = 0; i < list.Count; i++)
			{
				if (this.type == CaptainDamageType.Base)
				{
					if (this.amount == CaptainDamageAmount.Lowest)
					{
						// The equality test runs before the strict comparison, so an equal value
						// joins the leaders and a better value resets them. For example, with
						// Lowest and base damages 5, 3, 3, 7 the list goes [5], then [3], then
						// [3,3], and the 7 is ignored.
						if (smallest.Count != 0 && (list[i].BaseMeanAttackDamage) == smallest[0].BaseMeanAttackDamage)
						{
							smallest.Add(list[i]);
						}

						if (smallest.Count == 0 || (list[i].BaseMeanAttackDamage) < smallest[0].BaseMeanAttackDamage)
						{
							smallest.Clear();
							smallest.Add(list[i]);
						}
					}

					if (this.amount == CaptainDamageAmount.Highest)
					{
						if (biggest.Count != 0 && (list[i].BaseMeanAttackDamage) == biggest[0].BaseMeanAttackDamage)
						{
							biggest.Add(list[i]);
						}

						if (biggest.Count == 0 || (list[i].BaseMeanAttackDamage) > biggest[0].BaseMeanAttackDamage)
						{
							biggest.Clear();
							biggest.Add(list[i]);
						}
					}
				}
				else if (this.type == CaptainDamageType.Current)
				{
					if (this.amount == CaptainDamageAmount.Lowest)
					{
						// The current mean is recomputed on every comparison, both for this
						// captain and for the stored leader smallest[0].
						if (smallest.Count != 0 && (list[i].CalculateMeanAttackDamage(false)) == smallest[0].CalculateMeanAttackDamage(false))
						{
							smallest.Add(list[i]);
						}

						if (smallest.Count == 0 || (list[i].CalculateMeanAttackDamage(false)) < smallest[0].CalculateMeanAttackDamage(false))
						{
							smallest.Clear();
							smallest.Add(list[i]);
						}
					}

					if (this.amount == CaptainDamageAmount.Highest)
					{
						if (biggest.Count != 0 && (list[i].CalculateMeanAttackDamage(false)) == biggest[0].CalculateMeanAttackDamage(false))
						{
							biggest.Add(list[i]);
						}

						if (biggest.Count == 0 || (list[i].CalculateMeanAttackDamage(false)) > biggest[0].CalculateMeanAttackDamage(false))
						{
							biggest.Clear();
							biggest.Add(list[i]);
						}
					}
				}
			}
			
			// Ties are broken by a random draw through Singletons.random, so the same board can
			// yield different targets.
			if (this.amount == CaptainDamageAmount.Lowest) return new List<Captain>() {smallest[this.Singletons.random.Range(0, smallest.Count)]};

			return new List<Captain>() {biggest[this.Singletons.random.Range(0, biggest.Count)]};
		}
	}
}
