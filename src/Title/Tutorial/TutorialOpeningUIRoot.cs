/*
 * Singleton that loads the shared home background sprite into its image and then marks itself
 * prepared. Afterwards it drives the opening tutorial: it runs a talk canvas to completion,
 * records that the tutorial has moved to name input, and waits for name input to finish. Only then
 * does it close the talk canvas. _isPrepared is set only by LateInit and never reset, so a second
 * Init reloads the image while the flag stays true.
 */
using System.Collections;
using AssetFileLoaders;
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Common.UI.UICanvas;
using Belretec.Network;
using Belretec.Title.Tutorial;
using Belretec.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Title.Tutorial
{
    public class TutorialOpeningUIRoot : TitleSingletonMonoBehaviour<TutorialOpeningUIRoot>
    {
        private TutorialOpeningTalkUI _talkUI;
        private bool _isPrepared;
        [SerializeField] private Image backgroundImage;
        private static readonly string BackgroundFilePath = "Home/Background/HomeBackground/HomeBackground";

        public bool IsPrepared
        {
            get { return _isPrepared; }
        }
        
        public void Init()
        {
            StartCoroutine(LateInit());
        }
        
        protected IEnumerator LateInit()
        {
            yield return StartCoroutine(LoadImage(BackgroundFilePath));
            _isPrepared = true;
        }

        protected IEnumerator LoadImage(string path)
        {
            // A failed load leaves the image's current sprite unchanged, yet LateInit still marks
            // preparation done, so waiting callers proceed.
            yield return AssetDownloadManager.Instance.LoadAsync<Sprite>(path,
                (opt) =>
                {
                    if (opt.IsDefined)
                    {
                        backgroundImage.sprite = opt.Get();
                    }
                });
        }
        
        public IEnumerator Begin()
        {
            _talkUI = TutorialOpeningTalkUI.Open(gameObject.scene);
            yield return _talkUI.Begin();

            // ゲーム名入力に移行
            TutorialStatusStorage.Instance.UpdateState(TutorialState.InputName);
            yield return TutorialProgressController.Instance.StartInputName(gameObject.scene);
            // The talk canvas stays open while name input runs and is closed only once that
            // coroutine completes.
            _talkUI.CloseCanvas();
        }
    }
}
