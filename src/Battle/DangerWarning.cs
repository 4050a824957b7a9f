/*
 * Plays the danger animation only on the first call to DangerAnim and returns an empty animation
 * block on every later call, because isDanger is never cleared here.
 */
using Belretec.Common;
using AnimationBlockLibrary;
using UnityEngine;

namespace Belretec.Battle
{
	public class DangerWarning : MonoBehaviour
	{
		
		[SerializeField]
		private AnimatorHelper animator;
		private static readonly string DangerAnimName = "Danger";

		private bool isDanger = false;

		public AnimationBlock DangerAnim()
		{
			if (isDanger)
			{
				return AnimationBlock.EmptyAnimation;
			}
			
			isDanger = true;
			return animator.PlayAnimationWithTrigger(DangerAnimName);
		}
		
	}
}
