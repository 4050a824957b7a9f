/*
 * Instantiates the given prefab, pushes the copy onto the scene's CanvasStack as a non-modal
 * canvas and returns that copy to the caller.
 */
using Belretec.Common.UI.UICanvas;
using Belretec.Home;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belretec.Island.UI.TileInformation
{
    /// <summary>
    /// 情報ウィンドウを操作を不可能にするTouchEventBlocker
    /// </summary>
    public class BlockUICanvas : UICanvasBehaviour
    {
        public override bool IsPrefab {
            get {
                return true;
            }
        }

        public override bool IsModal {
            get {
                return false;
            }
        }

        public static BlockUICanvas Open(BlockUICanvas prefab, Scene scene)
        {
            // The caller supplies the prefab, and it is instantiated here rather than loaded by a
            // resource path.
            var ui = Instantiate(prefab);
            CanvasStack.GetInstance(scene).OpenCanvas(ui);
            return ui;
        }
    }
}
