/*
 * Drives a single ordering portrait. SetCaptain fills its images from captain data and shared
 * factory textures. Each animation method fires the animator's shared trigger and reports
 * completion, mostly through a one-time animation-event listener. Visible is what
 * CaptainOrderingGUI reads to assign slots: ShowAnim sets it at once, BreakAnim and AttackAnim
 * clear it only when their animation event fires, and KilledAnim leaves it unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Battle
{
	public class CaptainOrderingGUIPortrait : MonoBehaviour
	{
		public Image image;
		public Image cover;
		public Image weapon;
		public Image owner;
		public Belretec.Common.AnimatorHelper animatorHelper;
		private static readonly string GenericTrigger = "GenericTrigger";

		public bool Visible { get; protected set; }
		
		private void Start()
		{
			ForceReset();
		}

		public void SetCaptain(Captain captain)
		{
			image.sprite = captain.ThumbnailSprite;
			weapon.sprite = captain.WeaponSprite;
			cover.sprite = Common.OneSceneSingletonMonoBehaviour<Factories>.Instance.colors.orderingTextures.covers.Get(captain.Color);
			// Uses the self label when the captain's owner is the local player, otherwise the
			// opponent label.
			owner.sprite = captain.Owner == captain.Singletons.players.SelfPlayer
				? Common.OneSceneSingletonMonoBehaviour<Factories>.Instance.colors.orderingTextures.selfText
				: Common.OneSceneSingletonMonoBehaviour<Factories>.Instance.colors.orderingTextures.opponentText;
		}

		/// <summary>
		/// Completes immediately without waiting for the animation, so callers continue while it
		/// plays.
		/// </summary>
		public void ShowAnim(Action callback)
		{
			animatorHelper.animator.SetTrigger(GenericTrigger);
			animatorHelper.animator.SetBool("Killed", false);
			Visible = true;
			
			callback();
		}

		public void KilledAnim(Action callback)
		{
			animatorHelper.animator.SetTrigger(GenericTrigger);
			// Killed stays true until ShowAnim or ForceReset sets it back to false.
			animatorHelper.animator.SetBool("Killed", true);
			animatorHelper.AddAnimationEventOneTimeListener(callback);
		}

		public void BreakAnim(Action callback)
		{
			animatorHelper.animator.SetTrigger(GenericTrigger);
			animatorHelper.AddAnimationEventOneTimeListener(() =>
			{
				Visible = false;
				callback();
			});
		}
		
		public void BeforeAttackAnim(Action callback)
		{
			animatorHelper.animator.SetTrigger(GenericTrigger);
			animatorHelper.AddAnimationEventOneTimeListener(callback);
		}

		public void AttackAnim(Action callback)
		{
			animatorHelper.animator.SetTrigger(GenericTrigger);
			animatorHelper.AddAnimationEventOneTimeListener(() =>
			{
				Visible = false;
				callback();
			});
		}

		/// <summary>
		/// Fires the Reset trigger and clears Killed; callback is optional.
		/// </summary>
		public void ForceReset(Action callback = null)
		{
			animatorHelper.animator.SetTrigger("Reset");
			animatorHelper.animator.SetBool("Killed", false);
			callback.SafeCall();
		}

		public void SetTop(bool isTop)
		{
			animatorHelper.animator.SetBool("IsTop", isTop);
		}
	}
}
