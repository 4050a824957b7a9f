/*
 * Opens the castle detail prefab as a modal canvas on the scene's CanvasStack. It then initialises
 * the scene's TileCastleInformationUIRoot with the owned tile id before showing the canvas, so the
 * contents are built before they are displayed.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileCastleInformation
{
    public class TileCastleInformationUICanvas : AnimationUICanvasBehaviour
    {
        public override bool IsPrefab { get { return true; } }
        public override bool IsModal { get { return true; } }

        /// <summary>
        /// この関数を呼び出すのは1回だけにする。
        /// 呼び出すと、Canvasがスタックされるので。
        /// </summary>
        public static void Open(long ownedTileId, Scene scene)
        {
            var ui = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene)
                .OpenCanvasByFullPath<TileCastleInformationUICanvas>("Prefabs/Island/UI/TileCastleInformationUI");
            // Init builds the window through the root singleton, so it has to run after the prefab
            // is instantiated and before Show.
            ui.Init(ownedTileId);
            ui.Show();
        }

        public void Init(long ownedTileId)
        {
            OneSceneSingletonMonoBehaviour<TileCastleInformationUIRoot>.Instance.Init(ownedTileId);
        }
    }
}
