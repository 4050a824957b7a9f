/*
 * Controller for the confirmation dialog. Init builds the UI, keeps the base and material ids, and
 * prepares the evolution scene as the second twin scene; Close leaves twin mode and hides the
 * canvas, while Upgrade hides the canvas and only then passes the stored ids to the current island
 * child to perform the upgrade.
 */
using System.Collections.Generic;
using Belretec.Common;
using UnityEngine;

namespace Belretec.Island.UI.TileUpgradeConfirmation
{
    /// <summary>
    /// 覚醒確認画面のルート
    /// </summary>
    public class TileUpgradeConfirmationUIRoot : IslandSingletonMonoBehaviour<TileUpgradeConfirmationUIRoot>
    {
        [SerializeField]
        private TileUpgradeConfirmationUIBuilder builder;
        [SerializeField]
        private TileUpgradeConfirmationUICanvas uiCanvas;

        private long solventOwnedTileId;
        private List<long> benchOwnedTileIds;

        /// <summary>
        /// UIの初期化メソッド
        /// </summary>
        /// <param name="solventOwnedTileId">主になる島</param>
        /// <param name="benchOwnedTileIds">留学させる島のid</param>
        public void Init(long solventOwnedTileId, List<long> benchOwnedTileIds)
        {
            builder.Init(solventOwnedTileId, benchOwnedTileIds, Close);
            this.solventOwnedTileId = solventOwnedTileId;
            // Kept for Upgrade, which takes no parameters; calling Upgrade before Init would pass
            // a zero id and a null list.
            this.benchOwnedTileIds = benchOwnedTileIds;
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.TwinPrepareSecondScene(ScenePath.IslandEvolution, null);
        }

        /// <summary>
        /// UIを閉じる関数
        /// </summary>
        public void Close()
        {
            OneSceneSingletonMonoBehaviour<SceneTransitionManager>.Instance.ExitTwinMode();
            uiCanvas.Hide();
        }

        /// <summary>
        /// 画面を閉じてから覚醒処理を呼び出す
        /// </summary>
        public void Upgrade()
        {
            uiCanvas.Hide(() =>
            {
                IslandSceneRoot.Instance.CurrentChild.ClickUpgradeOwnedTileButton(solventOwnedTileId, benchOwnedTileIds);
            });
        }
    }
}
