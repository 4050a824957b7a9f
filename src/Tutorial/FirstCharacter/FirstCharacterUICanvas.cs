/*
 * Modal canvas wrapper for the first-companion selection screen. Open loads the prefab through the
 * scene's CanvasStack, passes the callback to the scene's FirstCharacterUIRoot, and then shows the
 * canvas. LateShow delays the visible show until the root reports that its carousel is ready. The
 * system back action is routed to the confirmation cancel handler.
 */
using UnityEngine.SceneManagement;

using Belretec.Common;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;

using System;
using System.Collections;

namespace Belretec.Tutorial.FirstCharacter
{
    /// <summary>
    /// 最初の仲間選択UI
    /// </summary>
    public class FirstCharacterUICanvas : AnimationUICanvasBehaviour
    {
        public override bool IsPrefab  => true;

        public override bool IsModal => true;

        public override bool Has3dObject => true;

        /// <summary>
        /// The callback receives the 1-based wrapped position and the chosen tutorial card ID,
        /// which FirstCharacterUIRoot supplies on confirmation.
        /// </summary>
        public static void Open(Scene scene, Action<int, long> callback)
        {
            var ui = CanvasStack.GetInstance(scene).OpenCanvasByFullPath<FirstCharacterUICanvas>("Prefabs/Tutorial/FirstCharacterUI");
            ui.Init(callback);
            ui.Show();
        }

        public void Init(Action<int, long> callback)
        {
            OneSceneSingletonMonoBehaviour<FirstCharacterUIRoot>.Instance.Init(callback);
        }

        public void Show()
        {
            StartCoroutine(LateShow());
        }

        /// <summary>
        /// Polls once per frame until the root is prepared, meaning the carousel is built and every
        /// card is ready, then runs the base show.
        /// </summary>
        private IEnumerator LateShow()
        {
            while (!OneSceneSingletonMonoBehaviour<FirstCharacterUIRoot>.Instance.IsPrepared)
            {
                yield return null;
            }

            base.Show(null);
        }

        /// <summary>
        /// Back returns from confirmation to the selecting panel through the root, and reports
        /// false.
        /// </summary>
        public override bool OnSystemBackWhenOpening()
        {
            OneSceneSingletonMonoBehaviour<FirstCharacterUIRoot>.Instance.ClickConfirmationCancelButton();
            return false;
        }
    }
}
