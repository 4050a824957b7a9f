/*
 * Opens the modal tutorial-opening canvas from a prefab on the scene's canvas stack and starts the
 * root's background preparation. The canvas's own show animation waits until the root reports it
 * is prepared. Begin waits on the same readiness flag before handing control to the root's
 * tutorial sequence, so callers can start it right after Open.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Title.Tutorial;
using Belretec.Tutorial;
using UnityEngine.SceneManagement;

namespace Belretec.Title.Tutorial
{
    public class TutorialOpeningUICanvas : AnimationUICanvasBehaviour
    {
        private static readonly string PrefabPath = "Prefabs/Tutorial/TutorialOpeningUI";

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

        // Method
        public static TutorialOpeningUICanvas Open(Scene scene)
        {
            var canvas = CanvasStack.GetInstance(scene)
                .OpenCanvasByFullPath<TutorialOpeningUICanvas>(PrefabPath);
            
            // Init must run before Show, because Show polls IsPrepared, and that flag only becomes
            // true once the coroutine Init starts on the root has finished loading.
            canvas.Init();
            canvas.Show();
            return canvas;
        }

        public void Init()
        {
            TutorialOpeningUIRoot.Instance.Init();
        }

        public void Show()
        {
            StartCoroutine(LateShow());
        }

        /// <summary>
        /// Polls once per frame; if the root never becomes prepared, the canvas stays hidden and
        /// this coroutine never ends.
        /// </summary>
        IEnumerator LateShow()
        {
            while (!TutorialOpeningUIRoot.Instance.IsPrepared)
            {
                yield return null;
            }
            
            Show(null);
        }

        public IEnumerator Begin()
        {
            while (!TutorialOpeningUIRoot.Instance.IsPrepared)
            {
                yield return null;
            }
            yield return TutorialOpeningUIRoot.Instance.Begin();
        }

        /// <summary>
        /// Takes no action on the system back input and returns false, unlike the policy dialog's
        /// override, which turns back input into a rejection.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            return false;
        }
    }
}
