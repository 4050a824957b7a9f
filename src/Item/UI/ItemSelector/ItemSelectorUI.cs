/*
 * Canvas for the item selection screen. Opening pushes the canvas from its directory onto the
 * scene's canvas stack and then starts ItemSelectorRoot setup. The system back action goes through
 * the root's back button.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using UnityEngine.SceneManagement;

namespace Belretec.Item.UI.ItemSelector
{
    public class ItemSelectorUI : UICanvasBehaviour
    {
        private const string CanvasDir = "/UseItem/Canvas/";

        /// <summary>
        /// シーンが切り替わった直後のタイミングでシーンが生成されようとして、スクロールなどがうまくいかないことがあるので
        /// フレームの終わりまで待って生成するようにしている。
        /// </summary>
        public static void SafeOpenCanvas(Scene scene)
        {
            CoroutineRunner.Instance.SafeDoAfterEndOfFrame(() =>
            {
                OpenCanvas(scene);
            });
        }

        public static void OpenCanvas(Scene scene)
        {
            SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<ItemSelectorUI>(CanvasDir);
            // Init waits for any setup that Start has already begun, so calling it right after
            // opening does not build the list twice.
            OneSceneSingletonMonoBehaviour<Item.UI.ItemSelector.ItemSelectorRoot>.Instance.Init();
        }

        public override bool OnSystemBack()
        {
            OneSceneSingletonMonoBehaviour<Item.UI.ItemSelector.ItemSelectorRoot>.Instance.ClickBackButton();
            return false;
        }
    }
}
