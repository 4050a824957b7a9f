/*
 * Opens the sale confirmation prefab as a modal canvas in the given scene, hands the caller to its
 * root, then shows it.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island
{
    public class TileSaleUICanvas : AnimationUICanvasBehaviour
    {
        [SerializeField] private TileSaleUIRoot root;

        public override bool IsPrefab
        {
            get { return true; }
        }

        public override bool IsModal
        {
            get { return true; }
        }

        /// <summary>
        /// 画面を開く
        /// </summary>
        public static void Open(ITileSaleUICaller caller, Scene scene)
        {
            //UI起動
            var ui = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByFullPath<TileSaleUICanvas>(
                "Prefabs/Island/UI/TileSaleUI");

            // Init runs before Show, so the root and builder find Caller already set when they
            // start.
            ui.root.Init(caller);

            ui.Show();
        }
    }
}
