/*
 * Base for targeters that turn a shape's squares into a list of captains. The generic GetTarget
 * passes the shape's squares to the abstract list overload, and subclasses implement that
 * overload. Filter is the shared test: the captain is alive, stands inside the shape, is on the
 * configured side, and optionally carries an allowed weapon. AllCaptainsFiltered collects the
 * candidates that most subclasses then narrow down. Side is judged against caster.Player, so the
 * Skill in caster must be set before any of this runs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belretec.Battle.Skills
{
	public abstract class CaptainTarget : TargetByT<ShapeResponse, List<Captain>>
	{
		public Target.FriendOrFoe friendOrFoe;
		
		/// <summary>
		/// When this is true, weaponsAllowed is read for every captain tested, so it needs a list
		/// assigned.
		/// </summary>
		public bool weaponFilterEnabled;
		public List<Belretec.Common.Enum.WeaponType> weaponsAllowed;
		
		
		public abstract List<Captain> GetTarget(List<Square> validSquares);

		public override TargetResponse<List<Captain>> GetTarget(ShapeResponse shapeResponse)
		{
			var ret = new TargetResponse<List<Captain>>();
			ret.target = this.GetTarget(shapeResponse.squares);
			return ret;
		}

		public override Target.FriendOrFoe GetFriendOrFoe()
		{
			return this.friendOrFoe;
		}

		
		public bool Filter(Captain c, List<Square> validSquares)
		{
			if (c.IsDead) return false;

			// A captain whose unit has no square skips the square check, so it can pass Filter
			// while being outside the shape.
			if (c.Unit.Square != null)
			{
				if (!validSquares.Contains(c.Unit.Square)) return false;
			}

			switch (this.friendOrFoe)
			{
				case Target.FriendOrFoe.All:
					break;
				case Target.FriendOrFoe.Friend:
					if (c.Owner != this.caster.Player) return false;
					break;
				case Target.FriendOrFoe.Foe:
					if (c.Owner == this.caster.Player) return false;
					break;
			}

			if (this.weaponFilterEnabled && !this.weaponsAllowed.Contains(c.Unit.AsCaptainUnit.weapon.GetWeaponType())) return false;
			
			return true;
		}
		
		protected List<Captain> AllCaptainsFiltered(List<Square> validSquares)
		{
			List<Captain> ret = new List<Captain>();
			// For All, both branches run and the caster's own captains come first, followed by
			// those of OtherPlayer. That order matters to subclasses that pick by position or
			// break ties.
			if (this.friendOrFoe == Target.FriendOrFoe.All || this.friendOrFoe == Target.FriendOrFoe.Friend)
			{
				this.AddHelper(this.caster.Player.camp.GetAllCaptains(), ret, validSquares);
			}
			if (this.friendOrFoe == Target.FriendOrFoe.All || this.friendOrFoe == Target.FriendOrFoe.Foe)
			{
				this.AddHelper(this.caster.Player.OtherPlayer.camp.GetAllCaptains(), ret, validSquares);
			}

			return ret;
		}
		
		/// <summary>
		/// Adds each captain of the camp that passes Filter, appending to the shared ret list.
		/// </summary>
		private void AddHelper(IEnumerable<Captain> l, List<Captain> ret, List<Square> validSquares)
		{
			foreach (Captain allCaptain in l)
			{
				if (this.Filter(allCaptain, validSquares)) ret.Add(allCaptain);
			}
		}
	}
}
