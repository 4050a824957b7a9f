/*
 * Opens the card-entrance window by loading a modal canvas from a prefab path onto the scene's
 * CanvasStack. A click on the modal backdrop and the system back action both go to the root
 * component's Close, which plays the closing animation before the canvas is removed.
 */
using Belretec.Card.UI.BackButton;
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using Belretec.Constants;
using Belretec.Home;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island
{
    /// <summary>
    /// 島シーンで読んだカードウィンドウのCanvas
    /// </summary>
    public class CardEntranceOnIslandSceneUI : UICanvasBehaviour
    {
        [SerializeField]
        private CardEntranceOnIslandSceneUIRoot uiRoot = null;

        public override bool IsPrefab {
            get {
                return true;
            }
        }

        public override bool IsModal {
            get {
                return true;
            }
        }

        /// <summary>
        /// 島シーンで読んだカードウィンドウを開く
        /// </summary>
        public static void Open(UnityEngine.SceneManagement.Scene scene)
        {
            CanvasStack.GetInstance(scene).OpenCanvasByFullPath<CardEntranceOnIslandSceneUI>("Prefabs/Island/UI/CardEntranceOnIslandSceneUI");
        }

        public override void OnModalClick()
        {
            uiRoot.Close();
        }

        public override bool OnSystemBack()
        {
            // Back is handled the same way as a backdrop click, so both share the animated close
            // in the root.
            OnModalClick();
            return false;
        }
    }
}
