using UnityEngine.SceneManagement;
using Belretec.Common.UI.UICanvas;

namespace Belretec.Common.UI.Support
{
    /// <summary>
    /// Modal popup of the billing status, opened from the etcetera menu; its prefab lies under
    /// Common/UI under the class's name.
    /// </summary>
    public class BillingStatusPopupUI : AnimationUICanvasBehaviour
    {
        // UIPrefabフォルダのパス
        private const string PrefabDir = "Common/UI";

        public override bool IsModal => true;

        public static BillingStatusPopupUI Open(Scene scene)
        {
            var popup = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByDirName<BillingStatusPopupUI>(PrefabDir);
            popup.Show(null);
            return popup;
        }
    }
}
