/*
 * An empty base lets Target constrain its response type. The generic subclass carries the actual
 * target value.
 */
using UnityEngine;

namespace Belretec.Battle.Skills
{
	public class TargetResponse
	{
		
	}

	public class TargetResponse<TTarget> : TargetResponse
	{
		public TTarget target;
	}
}
