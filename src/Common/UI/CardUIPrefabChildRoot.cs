/*
 * Child UI root for card screens: the back button goes to the card entrance screen in this same
 * scene, and the close button closes the top canvas of this scene's canvas stack.
 */
using Belretec.Common.UI.UICanvas;
using Belretec.Home;

namespace Belretec.Common.UI
{
	public class CardUIPrefabChildRoot : UIPrefabChildRoot
	{
		public override void ClickBackButton()
		{
			PlaneParentUIRoot.TransitionAndOpenUI(PlaneUIName.CardEntrance, gameObject.scene, null);
		}

		public override void ClickCloseButton()
		{
			SingletonMonoBehaviour<CanvasStack>.GetInstance(gameObject.scene).CloseCanvas();
		}
	}
}
