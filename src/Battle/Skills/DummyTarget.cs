/*
 * Stands in where a targeter is needed but nothing should be chosen. It returns a bare
 * TargetResponse without a target and always reports Foe.
 */
using UnityEngine;

namespace Belretec.Battle.Skills
{
	public class DummyTarget : Target<ShapeResponse, TargetResponse>
	{
		public override TargetResponse GetTarget(ShapeResponse shapeResponse)
		{
			return new TargetResponse();
		}

		public override FriendOrFoe GetFriendOrFoe()
		{
			return FriendOrFoe.Foe;
		}
	}
}
