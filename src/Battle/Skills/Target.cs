using UnityEngine;

namespace Belretec.Battle.Skills
{
	/// <summary>
	/// Base for target selectors. The caster must be set first, because Singletons is read through
	/// it.
	/// </summary>
	public abstract class Target : MonoBehaviour
	{
		public Skill caster;
		
		public Singletons Singletons => this.caster.Singletons;

		// this class is also able to target the opponent’s captains, this enum determiners which one he does target
		public enum FriendOrFoe
		{
			All,
			Friend,
			Foe,
		}
	}

	/// <summary>
	/// Turns a shape result into a target result and reports which side the targets belong to.
	/// </summary>
	public abstract class Target<TShapeResponse, TTargetResponse> : Target where TShapeResponse : ShapeResponse where TTargetResponse : TargetResponse
	{
		public abstract TTargetResponse GetTarget(TShapeResponse shapeResponse);

		public abstract FriendOrFoe GetFriendOrFoe();
	}

	public abstract class TargetByT<TShapeResponse, TTarget> : Target<TShapeResponse, TargetResponse<TTarget>>
		where TShapeResponse : ShapeResponse
	{

	}
}
