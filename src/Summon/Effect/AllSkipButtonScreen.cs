/*
 * Popup canvas for the summon all-skip button, opened through the given scene's CanvasStack from a
 * fixed prefab path and stacked in camera popup mode; OnSystemBack always returns false for it.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Summon.Effect
{
    public class AllSkipButtonScreen : UICanvasBehaviour
    {
        const string PrefabPath = "Prefabs/Summon/Canvas/AllSkipButtonScreen";
        
        public static void Open(Scene scene)
        {
            CanvasStack.GetInstance(scene).OpenCanvasByFullPath<AllSkipButtonScreen>(PrefabPath);
        }

        public override CanvasStackMode Mode => CanvasStackMode.CameraModePopup;

        public override bool OnSystemBack()
        {
            return false;
        }
        
    }
}
