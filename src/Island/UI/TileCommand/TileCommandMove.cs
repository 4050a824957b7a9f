/*
 * Move command that puts the island into moving mode for a non-castle tile. It switches the scene
 * state, records the tile's original coordinates and its id in IslandVariables, and clears the
 * current selection.
 */
using Belretec.Common;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileCommand
{
    public class TileCommandMove : TileCommandBase
    {
        protected sealed override TileCommandReasons CheckEnabled(ClientTile coreTile)
        {
            return new TileCommandReasons();
        }

        protected sealed override bool IsVisible(ClientTile coreTile)
        {
            return !coreTile.IsCastle;
        }

        protected override void ClickTileCommand(ClientTile coreTile, Scene scene)
        {
            // Repeats the visibility rule, so a castle tile is never put into moving mode even if
            // a click reaches this method.
            if (!IsVisible(coreTile))
            {
                return;
            }
            IslandSceneRoot.Instance.ChangeState(IslandState.Moving);
            OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.SetMovintTileOriginalCoordinates(
                    coreTile.Coordinates.Value
                );
            OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.MovingOwnedTileId.SetValue(coreTile.OwnedTileId);
            // Clearing the selection after setting the moving id leaves the tile tracked only as
            // the moving tile.
            OneSceneSingletonMonoBehaviour<IslandVariables>.Instance.SelectingOwnedTileId.SetValue(null);
        }

        public override string GetIconImageFileName(long ownedTileId)
        {
            return "Move";
        }
    }
}
