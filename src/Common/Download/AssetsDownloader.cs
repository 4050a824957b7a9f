using System.Collections;
using AssetFileLoaders;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Common.Download
{
    /// <summary>
    /// Downloads the assets of a timing through the AssetDownloadManager and shows the count of
    /// files done on its gauge. Its UI is first told that the resources are ready; a download
    /// that stops on an error is started again until every file is there.
    /// </summary>
    public class AssetsDownloader : MonoBehaviour
    {
        [SerializeField]
        private Image gauge;

        [SerializeField]
        private Text progressText;

        private IAssetDownloadUI ui;
        private int maxCount;
        private int currentCount;

        public void Init(IAssetDownloadUI ui)
        {
            this.ui = ui;
            if (gauge != null)
            {
                gauge.gameObject.SetActive(ui.IsGaugeVisible);
            }
        }

        public IEnumerator BeginDownload()
        {
            return Download(DownloadTiming.All);
        }

        public IEnumerator BeginDownloadPreload()
        {
            return Download(DownloadTiming.Preload);
        }

        public IEnumerator BeginDownloadTutorial()
        {
            return Download(DownloadTiming.Tutorial);
        }

        private IEnumerator Download(DownloadTiming timing)
        {
            // The check before every download has brought the resource databases up to date.
            if (ui != null)
            {
                ui.PostInitResources();
            }
            var manager = AssetDownloadManager.Instance;
            var finished = false;
            while (!finished)
            {
                yield return manager.DownloadAssets(timing, SetMaxCount, SetCurrentCount, () => finished = true);
            }
        }

        private void SetMaxCount(int count)
        {
            maxCount = count;
            UpdateProgress();
        }

        private void SetCurrentCount(int count)
        {
            currentCount = count;
            UpdateProgress();
        }

        private void UpdateProgress()
        {
            if (gauge != null)
            {
                gauge.fillAmount = maxCount > 0 ? (float)currentCount / maxCount : 1f;
            }
            if (progressText != null)
            {
                progressText.text = "{0}/{1}".Fmt(currentCount, maxCount);
            }
        }
    }
}
