/*
 * Ignores the shape altogether and returns whatever value has been assigned to TheProvidedTarget.
 * Subclasses supply the storage and the side report.
 */
using UnityEngine;

namespace Belretec.Battle.Skills
{
	public abstract class ProvidedTarget<TTarget> : TargetByT<ShapeResponse, TTarget>
	{
		public override TargetResponse<TTarget> GetTarget(ShapeResponse shapeResponse)
		{
			var ret = new TargetResponse<TTarget>();
			ret.target = this.TheProvidedTarget;
			return ret;
		}

		public abstract TTarget TheProvidedTarget { get; set; }
	}
}
