/*
 * Defines the island state with hidden UI: a click on the blank plane, any tile, a marionette or
 * the back button sends IslandSceneRoot back to NormalHome, while other handlers keep the base
 * defaults.
 */
using Belretec.Island.UI.TileCommand;
using UnityEngine.EventSystems;

namespace Belretec.Island
{
	public class IslandHiddenUIState : IslandChildRoot
	{
		public IslandHiddenUIState()
		{
		}

		private void ReturnToHome()
		{
			IslandSceneRoot.Instance.ChangeState(IslandState.NormalHome);
		}

		public override void PointerClickBlankPlane(PointerEventData eventData)
		{
			this.ReturnToHome();
		}

		public override void PointerClickTile(long ownedTileId, PointerEventData eventData)
		{
			this.ReturnToHome();
		}

		public override void ClickMarionette(long marionetteId)
		{
			this.ReturnToHome();
		}

		public override void ClickBackButtonOnIslandBasicUI()
		{
			this.ReturnToHome();
		}
	}
}
