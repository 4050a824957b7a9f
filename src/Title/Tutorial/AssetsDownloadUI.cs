/*
 * Shows the download screen as a separate prefab instance with its own camera and relays the
 * download to the AssetsDownloadUIRoot on the same object. Each Open method loads and instantiates
 * the prefab, sets up the root for text or graphic tips, then starts LateShow. LateShow waits for
 * the root's Start before animating in, and isShow becomes true only after the pop-up animation
 * reports done. Begin waits on isShow before starting the root's download, so the order is
 * prepare, show, download.
 */
using System.Collections;
using Belretec.Common;
using Belretec.Common.Download;
using Belretec.Common.Enum;
using Belretec.Common.UI.UICanvas;
using UnityEngine;

using Elrezo;

namespace Belretec.Title.Tutorial
{
    public class AssetsDownloadUI : MonoBehaviour
    {
        private static readonly string PrefabPath = "Prefabs/Common/AssetsDownloadUI";
        private bool isShow = false;

        public bool IsShow
        {
            get { return isShow; }
        }

        [SerializeField]
        public CanvasSwitch canvasSwitch;
        [SerializeField]
        public Camera camera;
        public static AssetsDownloadUI OpenWithTips()
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var ui = Instantiate(prefab).GetComponent<AssetsDownloadUI>();
            var root = ui.gameObject.GetComponent<AssetsDownloadUIRoot>();
            root.InitWithTips();
            ui.Show(root);
            return ui;
        }

        public static AssetsDownloadUI OpenWithGraphicTips(GraphicTipsType graphicTipsType = GraphicTipsType.All)
        {
            var prefab = Resources.Load<GameObject>(PrefabPath);
            var ui = Instantiate(prefab).GetComponent<AssetsDownloadUI>();
            var root = ui.gameObject.GetComponent<AssetsDownloadUIRoot>();
            root.InitWithGraphicTips(graphicTipsType);
            ui.Show(root);
            return ui;
        }

        public void Show(AssetsDownloadUIRoot root)
        {
            StartCoroutine(LateShow(root));
        }

        IEnumerator LateShow(AssetsDownloadUIRoot root)
        {
            while (!root.IsPrepared)
            {
                yield return null;
            }
            // The flag is set in the animation callback, so Begin keeps waiting while the canvas
            // is still moving in.
            ShowWithAnimation(() => isShow = true);
        }

        public void Hide(System.Action onHide = null)
        {
            HideWithAnimation(onHide);
        }

        public void FrontToCanvasStack()
        {
            // A camera depth of 60 draws this screen over cameras with lower depth;
            // BackToCanvasStack restores 0.
            camera.depth = 60;
        }

        public void BackToCanvasStack()
        {
            camera.depth = 0;
        }

        public IEnumerator Begin()
        {
            while (!IsShow)
            {
                yield return null;
            }
            // The root is found as the scene's singleton rather than through the component fetched
            // in the Open methods.
            yield return SingletonMonoBehaviour<AssetsDownloadUIRoot>.GetInstance(gameObject.scene).Begin();
        }

        public void InitDownloader(AssetsDownloader downloader)
        {
            SingletonMonoBehaviour<AssetsDownloadUIRoot>.GetInstance(gameObject.scene).Downloader = downloader;
        }

        void PopUpAnimation(bool immediate, System.Action onMoved)
        {
            if (canvasSwitch != null)
            {
                canvasSwitch.Show(immediate, onMoved);
            }
            else
            {
                // Without a CanvasSwitch the callback runs at once, so isShow still becomes true.
                onMoved.SafeCall();
            }
        }

        void CloseAnimation(bool immediate, System.Action onMoved)
        {
            if (canvasSwitch != null)
            {
                canvasSwitch.Hide(immediate, onMoved);
            }
            else
            {
                UnityEngine.Debug.LogError("##### Close animation " + gameObject.name);
                onMoved.SafeCall();
            }
        }

        void ShowWithAnimation(System.Action onShow = null)
        {
            CloseAnimation(true, null);
            PopUpAnimation(false, onShow);
        }

        void HideWithAnimation(System.Action onHide = null)
        {
            CloseAnimation(false, () =>
            {
                onHide.SafeCall();
                // The object is deactivated after onHide runs, which also stops any coroutines
                // running on it.
                gameObject.SetActive(false);
            });
        }
    }
}
