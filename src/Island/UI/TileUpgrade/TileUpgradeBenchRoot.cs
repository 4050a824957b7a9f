/*
 * Keeps a TileUpgradeBench in sync with the upgrade screen's selection: it subscribes to the
 * selected-id list of TileUpgradeUIRoot at Start, rebuilds the bench with the current bench count
 * on every change, and unsubscribes on destroy.
 */
using Belretec.Common;
using Belretec.Common.UI;
using UnityEngine;

namespace Belretec.Island.UI.TileUpgrade
{
    /// <summary>
    /// 覚醒関連クラスの制御を行うクラス
    /// </summary>
    public class TileUpgradeBenchRoot : MonoBehaviour
    {
        /// <summary>
        /// ベンチに並べる島素材の数を取得できない場合に使われるデフォルト値
        /// </summary>
        private const int BenchTileCountWhenError = 4;

        [SerializeField]
        private TileUpgradeBench tileUpgradeBench;

        private void Start()
        {
            var tileUpgradeUIVariables = OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables;
            tileUpgradeUIVariables.SelectingOwnedTileIds.ResistChangedListener(OnSelectingOwnedTileIdsChanged, true);
        }

        /// <summary>
        /// 選択中のOwnedTileIdのListが変わったときに更新する。
        /// </summary>
        private void OnSelectingOwnedTileIdsChanged(System.Collections.Generic.List<long> ownedTileIds)
        {
            // Unlike the other bench-count fallbacks on this screen, four slots are laid out here
            // when the count cannot be read.
            tileUpgradeBench.Init(
                OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables.BenchTileCount(BenchTileCountWhenError),
                ownedTileIds);
        }

        private void OnDestroy()
        {
            // The root may already be gone when this object is destroyed, so unsubscribing is
            // skipped in that case.
            if (OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance != null)
            {
                var tileUpgradeUIVariables = OneSceneSingletonMonoBehaviour<TileUpgradeUIRoot>.Instance.Variables;
                tileUpgradeUIVariables.SelectingOwnedTileIds.UnresistChangedListener(OnSelectingOwnedTileIdsChanged);
            }
        }
    }
}
