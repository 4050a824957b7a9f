/*
 * Editing-UI button that asks the current island state to send the tile being edited back to the
 * warehouse. It reports itself enabled only when an edited tile id is set, the client tile
 * repository has that tile, and the tile is not the castle.
 */
using Belretec.Common;
using Belretec.Common.UI.Input;

namespace Belretec.Island {
    public class RemoveOneToWarehouseButton
        : IslandButtonOnEditingUI {

        protected override void OnClickByIslandButton() {
            // Unwraps the nullable edited tile id directly; a null id is the case IsEnabled treats
            // as disabled.
            IslandSceneRoot.Instance.CurrentChild
                .ClickRemoveOneToWarehouseButton(
                    OneSceneSingletonMonoBehaviour<IslandVariables>
                        .Instance.EditingOwnedTileId.Value.Value
                );
        }

        protected override bool IsEnabled() {
            var editingOwnedTileId =
                OneSceneSingletonMonoBehaviour<IslandVariables>
                    .Instance.EditingOwnedTileId.Value;
            if(editingOwnedTileId == null) {
                return false;
            }
            var ownedTileId = OneSceneSingletonMonoBehaviour<IslandVariables>
                    .Instance.EditingOwnedTileId.Value.Value;
            var maybeTile = OneSceneSingletonMonoBehaviour<ClientTileRepository>
                .Instance
                .Get(ownedTileId);
            if(maybeTile.IsEmpty) {
                return false;
            }
            var tile = maybeTile.Get();
            // The castle tile keeps the button disabled.
            if(tile.IsCastle) {
                return false;
            }
            return true;
        }
    }
}
