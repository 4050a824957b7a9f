/*
 * Returns a captain that was set from outside rather than searched for. The captain's side is
 * inferred from its owner.
 */
using UnityEngine;

namespace Belretec.Battle.Skills
{
	public class ProvidedTargetCaptain : ProvidedTarget<Captain>
	{
		public Captain providedTarget;

		public override Captain TheProvidedTarget
		{
			get => this.providedTarget;
			set => this.providedTarget = value;
		}

		/// <summary>
		/// A captain owned by anyone other than the caster's player counts as Foe and an owned one
		/// counts as Friend. With no captain assigned, the result falls back to Foe.
		/// </summary>
		public override Target.FriendOrFoe GetFriendOrFoe()
		{
			if (this.providedTarget != null)
			{
				return this.providedTarget.Owner != this.caster.Player ? Target.FriendOrFoe.Foe : Target.FriendOrFoe.Friend;
			}

			return FriendOrFoe.Foe;
		}
	}
}
