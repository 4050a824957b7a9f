/*
 * Shows a damage figure that counts from its previous value to a new one over damageAnimationTime
 * seconds. currentDamageCount holds the last requested target, not the number on screen, so a new
 * ShowDamage stops any running count and restarts from the old target. HideDamage disables the
 * text and sets the value without animation. ChangeColor switches the animator's colour state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Belretec.Common.Enum;

namespace Belretec.Battle
{
	public class DamageNumber : MonoBehaviour
	{
		public Text damageNumber;
		public Animator animator;
		private static readonly string ColorAnimName = "Color";
		private static readonly string ResetColorAnimName = "ResetColor";

		protected int currentDamageCount = 0;
		protected IEnumerator currentDamageAnimation = null;
		public float damageAnimationTime = 0.2f;

		
		public void Init(int damage)
		{
			currentDamageCount = damage;
			damageNumber.text = damage.ToString();
		}

		public void ShowDamage(int damage)
		{
			damageNumber.enabled = true;
			// Same value: the text is re-enabled but no count-up runs.
			if (currentDamageCount == damage)
			{
				return;
			}
			if (currentDamageAnimation != null)
			{
				StopCoroutine(currentDamageAnimation);
			}
			animator.SetTrigger("CountUp");
			currentDamageAnimation = DamageCountUp(currentDamageCount, damage);
			StartCoroutine(currentDamageAnimation);
			// Stored at once so a call made mid-animation starts counting from this target.
			currentDamageCount = damage;
		}

		private IEnumerator DamageCountUp(int currentCount, int targetCount)
		{
			var startTime = Time.time;
			damageNumber.text = currentCount.ToString();
			// Zero on the first pass, so the first frame shows the start value.
			var timeDistance = Time.time - startTime;
			while (damageAnimationTime > timeDistance)
			{
				// The cast truncates: counting 0 to 100, a third of the way in shows 33.
				var currentDamage = (int)Mathf.Lerp(currentCount, targetCount, timeDistance / damageAnimationTime);
				damageNumber.text = currentDamage.ToString();
				yield return null;
				timeDistance = Time.time - startTime;
			}
			// Ends on the exact target, since the loop may stop short of it.
			damageNumber.text = targetCount.ToString();
			currentDamageAnimation = null;
		}

		public void HideDamage(int damage)
		{
			damageNumber.enabled = false;
			currentDamageCount = damage;
			damageNumber.text = damage.ToString();
			if (currentDamageAnimation != null)
			{
				StopCoroutine(currentDamageAnimation);
				currentDamageAnimation = null;
			}
		}

		public void ChangeColor(UnitColor color)
		{
			// Resets the colour first, then selects the new one by the enum's integer value.
			animator.SetTrigger(ResetColorAnimName);
			animator.SetInteger(ColorAnimName, (int)color);
		}
	}
}
