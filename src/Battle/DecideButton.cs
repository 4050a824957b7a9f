/*
 * Wraps the decide button. Decide disables the button component before asking the controller for
 * the local player's operation. Show and Hide toggle the button's object, while Enable and Disable
 * toggle only the component, so each pair leaves the other's state unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Belretec.Common.UI.Input;

namespace Belretec.Battle
{
	public class DecideButton : MonoBehaviour
	{
		[SerializeField]
		private BattleGUI battleGUI;
		[SerializeField]
		private ButtonEventTrigger button;

		private Singletons Singletons { get { return battleGUI.Singletons; } }
		
		public void Decide()
		{
			Disable();
			Singletons.controller.RequestSelfOperation();
		}

		public void Show()
		{
			button.gameObject.SetActive(true);
		}

		public void Hide()
		{
			button.gameObject.SetActive(false);
		}

		public void Enable()
		{
			button.enabled = true;
		}

		public void Disable()
		{
			button.enabled = false;
		}
	}
}
