/*
 * Lock command that toggles a non-castle tile's lock flag. It opens a block canvas, sends the
 * inverted flag to IslandAPI, and closes that canvas in the completion callback. It has no enabled
 * checks and inherits the lock-state icon from the base.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using Belretec.Island.UI.TileInformation;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileCommand
{
    public class TileCommandLock : TileCommandBase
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
            // The block canvas stays open until the API callback runs.
            var blockUI = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene)
                .OpenCanvasPrefab<BlockUICanvas>(OneSceneSingletonMonoBehaviour<TileCommandUIRoot>.Instance.Builder.BlockUIPrefab.gameObject);
            // Inverts the current state: a locked tile sends false, and an unlocked one sends
            // true.
            var isLock = !coreTile.IsLocked;
            OneSceneSingletonMonoBehaviour<IslandAPI>.Instance.Lock(
                coreTile.OwnedTileId, isLock,
                () => SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).CloseCanvas(blockUI)
            );
        }
    }
}
