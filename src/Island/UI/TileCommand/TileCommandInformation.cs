/*
 * Information command that is always visible and enabled. On click it opens the castle detail
 * canvas for a castle tile, or the general tile information canvas for any other tile.
 */
using Belretec.Island.UI.TileCastleInformation;
using Belretec.Island.UI.TileInformation;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileCommand
{
    public class TileCommandInformation : TileCommandBase
    {
        protected sealed override TileCommandReasons CheckEnabled(ClientTile coreTile)
        {
            return new TileCommandReasons();
        }

        protected sealed override bool IsVisible(ClientTile coreTile)
        {
            return true;
        }

        protected override void ClickTileCommand(ClientTile coreTile, Scene scene)
        {
            var tileId = coreTile.OwnedTileId;

            // Castle tiles use their own detail screen, opened from the owned tile id alone; other
            // tiles pass the id wrapped in a caller object.
            if (coreTile.IsCastle)
            {
                TileCastleInformationUICanvas.Open(tileId, scene);
            }
            else
            {
                TileInformationUICanvas.Open(new TileInformationUICallerFromTileCommand(tileId), scene);
            }
        }

        public override string GetIconImageFileName(long ownedTileId)
        {
            return "Information";
        }
    }
}
