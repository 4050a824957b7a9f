/*
 * Canvas for the etcetera menu entrance, opened as a modal prefab from a fixed path through the
 * scene's canvas stack. Taps on the modal background do nothing. The system back handler runs that
 * same empty handler and returns false.
 */
using Belretec.Common;
using Belretec.Common.UI.UICanvas;
using UnityEngine;

namespace Belretec.Island
{
    public class EtceteraMenuEntranceUI : Common.UI.UICanvas.UICanvasBehaviour
    {
        [SerializeField]
        EtceteraMenuEntranceRoot uiRoot;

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

        public static void Open(UnityEngine.SceneManagement.Scene scene)
        {
            SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByFullPath<EtceteraMenuEntranceUI>("Prefabs/Island/UI/EtceteraMenuEntranceUI");
        }

        public override void OnModalClick()
        {
        }

        public override bool OnSystemBack()
        {
            // Routes system back through the modal tap handler, so both inputs act the same way.
            OnModalClick();
            return false;
        }
    }
}
