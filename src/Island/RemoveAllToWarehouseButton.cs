/*
 * Editing-UI button that passes its click to the current island child state. It is enabled only
 * while not every tile in the client tile repository is fixing.
 */
using Belretec.Common;
using UnityEngine;

namespace Belretec.Island
{
    public class RemoveAllToWarehouseButton : IslandButtonOnEditingUI
    {
        protected override void OnClickByIslandButton() 
        {
            IslandSceneRoot.Instance.CurrentChild.ClickRemoveAllToWarehouseButton();
        }

        protected override bool IsEnabled()
        {
            return !OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.AreAllTilesFixing();
        }
    }
}
