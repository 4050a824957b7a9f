/*
 * Plays a "do not touch" effect at the first touch. Trigger does nothing when there is no touch;
 * otherwise it converts the screen point into effectRootTransform's local space through the parent
 * canvas's camera and adds that offset to its anchored position, moving the effect onto the touch
 * point.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Battle
{
	public class DoNotTouch : MonoBehaviour
	{
		public AnimatorHelper animator;

		public RectTransform effectRootTransform;
		
		public void Trigger()
		{
			var position = TouchUtil.GetFirstTouch();
			if (position == null)
			{
				return;
			}

			Vector2 pos;
			var canvas = GetComponentInParent<Canvas>();
			RectTransformUtility.ScreenPointToLocalPointInRectangle(effectRootTransform, position.Value, canvas.worldCamera, out pos);

			effectRootTransform.anchoredPosition += pos;
			animator.animator.SetTrigger("DoNotTouch");
		}

		/// <summary>
		/// Sends the animator straight to its idle state.
		/// </summary>
		public void ForceHide()
		{
			animator.animator.SetTrigger("IdleImmediate");
		}
	}
}
