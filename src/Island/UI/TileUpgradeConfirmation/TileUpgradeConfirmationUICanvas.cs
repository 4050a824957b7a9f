/*
 * Canvas for the upgrade confirmation dialog, opened as a modal prefab. The static Open finds the
 * CanvasStack for the given scene, opens the prefab by path, hands the base and material ids to
 * the root's Init and then shows the canvas.
 */
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileUpgradeConfirmation
{
    /// <summary>
    /// カンバスの挙動を制御する
    /// </summary>
    public class TileUpgradeConfirmationUICanvas : AnimationUICanvasBehaviour
    {
        [SerializeField]
        private TileUpgradeConfirmationUIRoot root;

        public override bool IsPrefab => true;
        public override bool IsModal => true;
        public TileUpgradeConfirmationUIRoot Root => root;

        public long OwnedTileId { get; protected set; }

        /// <summary>
        /// 覚醒確認画面を開く
        /// </summary>
        /// <param name="ownedTileId">主になる島</param>
        /// <param name="materialOwnedTileIds">素材にする島のid</param>
        /// <param name="scene">開くシーン</param>
        public static void Open(long ownedTileId, List<long> materialOwnedTileIds, Scene scene)
        {
            var canvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene)
                .OpenCanvasByFullPath<TileUpgradeConfirmationUICanvas>("Prefabs/Island/UI/TileUpgradeConfirmationUI");
            // The root is initialised before Show, so the dialog content is built before it
            // appears.
            canvas.Root.Init(ownedTileId, materialOwnedTileIds);
            canvas.Show(null);
        }
    }
}
