/*
 * Entry point for tutorial conversations. OpenCanvas opens the canvas from the "Tutorial"
 * directory on the scene's CanvasStack and passes the scenario ID to the TutorialTalkRoot on the
 * same object, if one is attached. The system back action is refused.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;

using UnityEngine;

namespace Belretec.Tutorial.UI
{
    // TutorialTalkRootでの会話を開始させるスクリプト

    public class TutorialTalkUI : UICanvasBehaviour
    {
        private static readonly string Dir = "Tutorial";

        public static void OpenCanvas(long scenarioId, UnityEngine.SceneManagement.Scene scene)
        {
            var tutorialTalkUI = CanvasStack.GetInstance(scene).OpenCanvasByDirName<TutorialTalkUI>(Dir);
            tutorialTalkUI.Init(scenarioId);
        }

        public void Init(long scenarioId)
        {
            var tutorialTalkRoot = GetComponent<TutorialTalkRoot>();
            // When no TutorialTalkRoot is attached, the canvas opens but no conversation starts.
            if (tutorialTalkRoot != null)
            {
                tutorialTalkRoot.Init(scenarioId);
            }
        }

        public override bool OnSystemBack()
        {
            // チュートリアルの会話中にシステム的戻るを受けた場合は非対応（PC等でEscキーを受けるとここが呼ばれる）
            return false;
        }
    }
}
