using UnityEngine.SceneManagement;
using Belretec.Common.UI.UICanvas;

namespace Belretec.Common.UI.Support
{
    /// <summary>
    /// Modal popup of the support links, opened from the etcetera menu; its prefab lies under
    /// Common/UI under the class's name.
    /// </summary>
    public class SupportPopupUI : AnimationUICanvasBehaviour
    {
        // UIPrefabフォルダのパス
        private const string PrefabDir = "Common/UI";

        public override bool IsModal => true;

        public static SupportPopupUI Open(Scene scene)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<SupportPopupUI>(PrefabDir);
            popup.Show(null);
            return popup;
        }
    }
}
