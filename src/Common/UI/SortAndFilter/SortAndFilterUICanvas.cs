/*
 * Modal canvas for the sort-and-filter screen. It is loaded from a prefab path through the scene's
 * CanvasStack, handed the caller and then shown.
 */
using UnityEngine.SceneManagement;
using Belretec.Common.UI.SortAndFilter.MenuUI;
using Belretec.Common.UI.UICanvas;

namespace Belretec.Common.UI.SortAndFilter
{
    public class SortAndFilterUICanvas : AnimationUICanvasBehaviour
    {
        public override bool IsPrefab
        {
            get
            {
                return true;
            }
        }

        public override bool IsModal
        {
            get
            {
                return true;
            }
        }

        public static void Open(ISortAndFilterUICaller caller, Scene scene)
        {
            var sortAndFilterUICanvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByFullPath<SortAndFilterUICanvas>("Prefabs/Common/UI/SortAndFilterUI");
            // Init runs before Show, so the window and its buttons are built from the caller's
            // data before they become visible.
            sortAndFilterUICanvas.Init(caller);
            sortAndFilterUICanvas.Show();
        }

        public void Init(ISortAndFilterUICaller caller)
        {
            // Finds the root in the canvas's own scene, which must be the scene that holds this
            // prefab's SortAndFilterUIRoot.
            SingletonMonoBehaviour<SortAndFilterUIRoot>.GetInstance(this.gameObject.scene).Init(caller);
        }
    }
}
