/*
 * Opens the pin code battle popup from its prefab path through the scene's canvas stack and marks
 * it as modal and prefab-based.
 */
using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using UnityEngine.SceneManagement;

namespace Belretec.BattleEntrance
{
    public class PinCodeBattlePopUpUI :
        AnimationUICanvasBehaviour
    {
        private const string PrefabPath = "Prefabs/BattleEntrance/PinCodeBattlePopUpUI";

        // static
        public static PinCodeBattlePopUpUI OpenCanvas(Scene scene)
        {
            // The opened canvas is returned to the caller. DeckSelectVersusByCodeSutate ignores
            // it.
            var canvas = SingletonMonoBehaviour<CanvasStack>.GetInstance(scene)
                .OpenCanvasByFullPath<PinCodeBattlePopUpUI>(
                    PrefabPath);

            return canvas;
        }

        public override bool IsModal
        {
            get { return true; }
        }

        public override bool IsPrefab
        {
            get { return true; }
        }
    }
}
