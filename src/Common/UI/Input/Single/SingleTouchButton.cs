/*
 * Swaps a target Image's sprite between normal, pressed and disabled looks from the pointer
 * callbacks it overrides, and raises onClick on release. Pointer down, up, enter and exit update
 * two flags, and every handler then calls UpdateSprite, which picks a sprite from the disabled
 * setting and those flags. DoStart records the image's starting sprite, which is the fallback for
 * every look, so sprite updates from Disabled wait until it has run.
 */
using System;
using Belretec;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Belretec.Common.UI.Input.Single
{
	public class SingleTouchButton : EventResponder
	{
		[SerializeField] public Image targetGraphic;
		[SerializeField] public Sprite pressedSprite;
		[SerializeField] public Sprite disabledSprite;
		
		[SerializeField] private bool disabled;
		private Sprite originalSprite;

		[SerializeField] public Button.ButtonClickedEvent onClick;
		
		private bool isOnMouse;
		private bool isTouching;
		/// <summary>
		/// Set at the end of DoStart; until then the Disabled setter skips UpdateSprite because
		/// originalSprite is not yet captured.
		/// </summary>
		private bool isStarted;
		
		public bool Disabled
		{
			get { return this.disabled;}
			set
			{
				this.disabled = value;
				if (isStarted)
				{
					UpdateSprite();
				}
			}
		}
		
		/// <summary>
		/// An empty pressed or disabled slot falls back to the starting sprite, so that state
		/// simply shows the normal look.
		/// </summary>
		private Sprite PressedSprite { get { return this.pressedSprite != null ? this.pressedSprite : this.originalSprite; } }
		private Sprite DisabledSprite { get { return this.disabledSprite != null ? this.disabledSprite : this.originalSprite; } }

		protected override void DoStart()
		{
			base.DoStart();
			
			Debug.Assert(targetGraphic != null, "missing button target graphic");

			this.originalSprite = this.targetGraphic.sprite;
			
			this.isOnMouse = false;
			this.isTouching = false;
			
			UpdateSprite();

			this.isStarted = true;
		}
		
		protected virtual void UpdateSprite()
		{
			if (Disabled)
			{
				this.targetGraphic.sprite = DisabledSprite;
				return;
			}
			
			// The pressed look needs both flags: holding the press but sliding off the button
			// shows the normal sprite again until the pointer re-enters.
			if (this.isOnMouse && this.isTouching)
			{
				this.targetGraphic.sprite = PressedSprite;
			}
			else
			{
				this.targetGraphic.sprite = this.originalSprite;
			}
		}
		
		protected override void OnPointerDown(PointerEventData eventData)
		{
			this.isOnMouse = true;
			this.isTouching = true;
			
			UpdateSprite();
		}

		protected override void OnPointerUp(PointerEventData eventData)
		{
			// A click fires only while enabled and while the pointer is still over the button at
			// release; isTouching is cleared in every case.
			if (Disabled == false)
			{
				if (isOnMouse)
				{
					if (onClick != null)
					{
						onClick.Invoke();
					}
				}
			}
			
			this.isTouching = false;
			
			UpdateSprite();
		}
		
		protected override void OnPointerEnter(PointerEventData eventData)
		{
			this.isOnMouse = true;
			UpdateSprite();
		}

		protected override void OnPointerExit(PointerEventData eventData)
		{
			this.isOnMouse = false;			
			UpdateSprite();
		}

	}
}
