/*
 * Upgrade command shown only for non-castle tiles that have an upgrade destination; on click it
 * pushes the tile upgrade plane UI. Its enabled check splits by tile kind: castles go to
 * IslandUtility.ReadiesForUpgrade and other tiles to IslandUtility.ComputeUsingUpgradeTiles, and
 * each returns the blocking reasons.
 */
using Belretec.Common;
using Belretec.Home;
using Belretec.Island.UI.TileUpgrade;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileCommand
{
    public class TileCommandUpgrade : TileCommandBase
    {
        protected sealed override TileCommandReasons CheckEnabled(ClientTile coreTile)
        {
            if (coreTile.IsCastle)
            {
                return CheckEnabledCastle(coreTile);
            }
            return CheckEnabledNormal(coreTile);
        }

        private TileCommandReasons CheckEnabledCastle(ClientTile coreTile)
        {
            return IslandUtility.ReadiesForUpgrade(coreTile);
        }

        private TileCommandReasons CheckEnabledNormal(ClientTile coreTile)
        {
            return IslandUtility.ComputeUsingUpgradeTiles(coreTile);
        }

        protected sealed override bool IsVisible(ClientTile coreTile)
        {
            if (coreTile.IsCastle)
            {
                return false;
            }
            // A tile with no destination tile hides the command entirely instead of showing it
            // disabled.
            return IslandUtility.HasDestinationTile(coreTile);
        }

        protected override void ClickTileCommand(ClientTile coreTile, Scene scene)
        {
            // Finds the plane UI root through the scene that the tile's game object lives in, not
            // through the scene parameter.
            SingletonMonoBehaviour<PlaneParentUIRoot>.GetInstance(coreTile.gameObject.scene).PushUI(
                PlaneUIName.TileUpgrade, new TileUpgradeUIArgument(coreTile.OwnedTileId)
            );
        }

        public override string GetIconImageFileName(long ownedTileId)
        {
            return "Upgrade";
        }
    }
}
