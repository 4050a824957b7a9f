/*
 * Base for targeters that produce a list of units from a shape's squares. Subclasses implement the
 * list overload, which the generic GetTarget feeds with the shape's squares. Filter applies the
 * shared rules: the unit is not killed, stands inside the shape, is on the wanted side, and
 * matches the captain setting. Side is decided against caster.Player.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public abstract class UnitTarget : TargetByT<ShapeResponse, List<Unit>>
	{
		public Target.FriendOrFoe friendOrFoe;
		/// <summary>
		/// This narrows targets by whether a unit is a captain unit, and it is applied after the
		/// side check.
		/// </summary>
		public FilterCaptain filterCaptain;

		public enum FilterCaptain
		{
			All,
			OnlyCaptains,
			OnlyNonCaptains,
		}

		public abstract List<Unit> GetTarget(List<Square> validSquares);

		public override TargetResponse<List<Unit>> GetTarget(ShapeResponse shapeResponse)
		{
			var ret = new TargetResponse<List<Unit>>();
			ret.target = this.GetTarget(shapeResponse.squares);
			return ret;
		}

		public override Target.FriendOrFoe GetFriendOrFoe()
		{
			return this.friendOrFoe;
		}

		public bool Filter(Unit u, List<Square> validSquares)
		{
			if (u.HasBeenKilled) return false;

			// A unit with no square passes this check, so off-board units are not excluded by the
			// shape.
			if (u.Square != null && !validSquares.Contains(u.Square)) return false;

			switch (this.friendOrFoe)
			{
				case Target.FriendOrFoe.All:
					break;
				case Target.FriendOrFoe.Friend:
					if (u.Owner != this.caster.Player) return false;
					break;
				case Target.FriendOrFoe.Foe:
					if (u.Owner == this.caster.Player) return false;
					break;
			}

			switch (this.filterCaptain)
			{
				case FilterCaptain.All:
					break;

				case FilterCaptain.OnlyCaptains:
					if (!u.IsCaptainUnit) return false;
					break;

				case FilterCaptain.OnlyNonCaptains:
					if (u.IsCaptainUnit) return false;
					break;
			}

			return true;
		}
	}
}
