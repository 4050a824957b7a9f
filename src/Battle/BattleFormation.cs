/*
 * Builds the pair of side-keyed square placements: Create copies each placement into a dictionary
 * sorted by UnitColorComparer.
 */
using System.Collections.Generic;
using static Belretec.Battle.Square;
using Belretec.Common.Enum;


namespace Belretec.Battle
{
    /// <summary>
	///  味方と敵の陣形のセット
    /// </summary>
	public class BattleFormation
	{
		public SortedDictionary<UnitColor, SquareLoc> squares;

		public static BattleFormation Create(
			IDictionary<UnitColor, SquareLoc> placements)
        {
			var formation = new BattleFormation();
			// Iteration over squares follows this comparer's order, not the order of the source
			// dictionary.
			formation.squares = new SortedDictionary<UnitColor, SquareLoc>(new UnitColorComparer());
			foreach (var placement in placements)
			{
				formation.squares.Add(placement.Key, placement.Value);
			}
			return formation;
        }
    }
}
