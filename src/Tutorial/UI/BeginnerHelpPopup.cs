/*
 * Shows a screen's beginner help popups one after another. The static OpenCanvasIfNeed entry
 * points look up help entries for a help-UI name or a plane-UI name. They chain one animation
 * block per entry, so each popup opens only after the previous one has closed, and entries already
 * marked shown are skipped. Each popup loads its sprite by file name and shows itself. On OK or
 * system back it hides, then runs the chained callback.
 */
using System;
using System.Collections.Generic;
using Belretec.Common;
using Belretec.Common.Enum;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;
using Belretec.Common.UI.Input;
using Belretec.Common.UI.UICanvas;
using Belretec.Home;
using Belretec.Network;
using AssetFileLoaders;
using AnimationBlockLibrary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belretec.Tutorial.UI
{
    public class BeginnerHelpPopup : AnimationUICanvasBehaviour
    {
        [SerializeField] private Image helpImage;
        [SerializeField] private ButtonEventTrigger okButton;

        /// <summary>
        /// Both {0} slots take the same file name: file "x" loads "Tutorial/BeginnerHelp/x/x".
        /// </summary>
        private static readonly string SpritePath = "Tutorial/BeginnerHelp/{0}/{0}";
        private static readonly string PrefabDir = "Tutorial/";

        /// <summary>
        /// Callback passed to Init; Close runs it once the hide animation ends.
        /// </summary>
        private Action okAction;
        
        public void Init(string file, Action onOK)
        {
            this.okAction = onOK;

            StartCoroutine(
                AssetDownloadManager.Instance.LoadAsync<Sprite>(
                    string.Format(SpritePath, file),
                    spriteOption =>
                    {
                        // Cleared first so that initializing the popup again does not stack close
                        // handlers.
                        okButton.onClick.RemoveAllListeners();
                        okButton.onClick.AddListener(
                            () =>
                            {
                                Close();
                            }
                        );

                        // If the load fails, the image has no sprite, but the popup still shows so
                        // the chain can go on.
                        helpImage.sprite = spriteOption.GetOrElse(null);
                        Show(null);
                    }
                )
            );
        }
        
        /// <summary>
        /// okAction runs after the hide animation, so the next help in the chain opens only then.
        /// </summary>
        private void Close()
        {
            Hide(() => this.okAction.SafeCall());
        }

        public override bool OnSystemBackWhenOpening()
        {
            // Back closes the popup the same way as OK, so the chained callback still runs.
            Close();
            return false;
        }

        public static void OpenCanvasIfNeed(HelpUIName helpUiName, Scene scene)
        {
            var helpDataList = BeginnerHelpStorage.Instance.GetDataByHelpUIName(helpUiName);
            if (helpDataList.IsNullOrEmpty())
            {
                return;
            }

            OpenCanvasIfNeedInternal(helpDataList, scene);
        }

        public static void OpenCanvasIfNeed(PlaneUIName uiName, Scene scene)
        {
            // No help is shown before login.
            if (!NetworkMaster.Instance.IsLogin)
            {
                return;
            }

            // These two screens never open help through this path.
            if (uiName == PlaneUIName.BattleEntrance ||
                uiName == PlaneUIName.Quest)
            {
                return;
            }

            var helpDataList = BeginnerHelpStorage.Instance.GetDataByPlaneUIName(uiName);
            if (helpDataList.IsNullOrEmpty())
            {
                return;
            }

            OpenCanvasIfNeedInternal(helpDataList, scene);
        }
        
        private static void OpenCanvasIfNeedInternal(List<BeginnerHelpData> dataList, Scene scene)
        {
            // Blocks run in list order; the whole chain runs with no final callback.
            var sequential = new SequentialAnimationCollection();
            for (var i = 0; i < dataList.Count; ++i)
            {
                sequential.Add(OpenHelpAnimationBlock(dataList[i], scene));
            }

            sequential.Execute(null);
        }

        private static AnimationBlock OpenHelpAnimationBlock(BeginnerHelpData urlData, Scene scene)
        {
            return new SingleAnimation(callback =>
            {
                // An entry that was already shown completes at once, so the next block runs
                // without opening a popup.
                var isAreadyShowOnce = BeginnerHelpOpenStatusStorage.Instance.IsAreadyShown(urlData.id);
                if (isAreadyShowOnce)
                {
                    callback.SafeCall();
                }
                else
                {
                    OpenCanvas(urlData.file, scene, () =>
                    {
                        // Marked shown only after OK or back has closed the popup, and before the
                        // next block starts.
                        BeginnerHelpOpenStatusStorage.Instance.SetShown(urlData.id, true);
                        callback.SafeCall();
                    });
                }
            });
        }

        public static void OpenCanvas(string url, Scene scene, Action onOK)
        {
            // The popup is taken from the Tutorial directory through this scene's canvas stack,
            // and Init then starts its sprite load.
            var canvas = CanvasStack.GetInstance(scene).OpenCanvasByDirName<BeginnerHelpPopup>(PrefabDir);
            canvas.Init(url, onOK);
        }

        public override bool IsModal
        {
            get { return true; }
        }
    }
}
