/*
 * Opens the tutorial talk canvas in the given scene and starts its talk. If the canvas has no
 * TutorialSummonTalkRoot, the callback runs at once instead. OnSystemBack returns false in every
 * case.
 */
using System;
using UnityEngine.SceneManagement;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;

namespace Belretec.Summon.Effect.Tutorial
{
    public class TutorialSummonTalkUI : UICanvasBehaviour
    {
        static readonly string Dir = "Tutorial";

        public static void OpenCanvas(Scene scene, Action callback)
        {
            var instance = CanvasStack.GetInstance(scene).OpenCanvasByDirName<TutorialSummonTalkUI>(Dir);
            var rootComponent = instance.GetComponent<TutorialSummonTalkRoot>();
            if(rootComponent == null)
            {
                callback.SafeCall();
                return;
            }
            rootComponent.StartTalk(callback);
        }

        public override bool OnSystemBack()
        {
            return false;
        }
    }
}
