/*
 * Selection rules for the tile scroll list on the upgrade screen: the selected-id list and the
 * selection cap are read from the TileUpgradeUIRoot's shared variables, and a tile that is locked
 * or missing from ClientTileRepository is refused before the base class rules are checked.
 */
using Belretec.Common;
using Belretec.Common.UI.SavingScroll;
using Belretec.Constants;
using Belretec.Island.UI.TileScroll;

namespace Belretec.Island.UI.TileUpgrade
{
    public class TileScrollSettingUpgrade : TileScrollSetting
    {
        /// <summary>
        /// ベンチに並べる島素材の数を取得できない場合に使われるデフォルト値
        /// </summary>
        private const int BenchTileCountWhenError = 0;
        
        public override ListWithChangedEvent<long> SelectingOwnedTileIds
            => OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance != null
                ? OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.SelectingOwnedTileIds
                : null;

        /// <summary>
        /// If the bench count cannot be read, the fallback of 0 is used as the cap.
        /// </summary>
        public override int MaxSelectingTilesCount => OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.BenchTileCount(BenchTileCountWhenError);

        public override bool CanSelect(long ownedTileId)
        {
            var clientTileOption = OneSceneSingletonMonoBehaviour<ClientTileRepository>.Instance.Get(ownedTileId);
            // A tile id absent from the repository falls back to true, so it is treated as locked
            // and cannot be selected.
            var isLocked = clientTileOption.Map(tile => tile.IsLocked).GetOrElse(true);

            if (isLocked)
            {
                return false;
            }

            return base.CanSelect(ownedTileId);
        }
    }
}
