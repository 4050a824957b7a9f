/*
 * Drives an AssetsDownload component on the same object and mirrors its progress in an optional
 * bar and text every frame. LoadStart runs LoadAsync as a coroutine, which starts the download,
 * waits until CompleteCount reaches DownloadingCount, then calls the callback. The downloader is
 * looked up in Start, so the load methods expect Start to have run first.
 */
using UnityEngine;
using Belretec;
using Belretec.Login;
using System.Collections;
using System;

namespace Belretec.Common.UI.Loading
{
    [RequireComponent(typeof(AssetsDownload))]
    public class LoadingRoot : MonoBehaviour
    {
        [SerializeField]
        private ProgressBar progressBar;
        [SerializeField]
        private UnityEngine.UI.Text progressText;
        private AssetsDownload downloader;

        void Start()
        {
            UIInit();
        }

        private void UIInit()
        {
            if (this.downloader == null)
            {
                this.downloader = this.gameObject.GetComponent<AssetsDownload>();
            }
        }

        public void LoadTestInit()
        {
            this.downloader.UpdateAssetBundleInfo();

        }

        /// <summary>
        /// Runs a full load whose callback only logs completion.
        /// </summary>
        public void LoadTest()
        {
            Action callback = new Action(
                () =>
                {

                    Debug.Log("LoadTest complete");
                }
            );

            LoadStart(callback);
        }

        public void LoadStart(Action callback)
        {
            StartCoroutine(LoadAsync(callback));
        }

        public IEnumerator LoadAsync(Action callback)
        {
            this.downloader.SafeUpdateAssetAll();
            
            // Counts are first checked one frame after the download is started.
            yield return null;

            // The loop ends as soon as completions reach the expected count; if DownloadingCount
            // is zero by then, the callback runs at once.
            while(this.downloader.CompleteCount < this.downloader.DownloadingCount)
            {
                yield return null;
            }

            Debug.Log("complete Asset Download all.");

            // A null callback is allowed and simply skipped.
            if (callback != null)
            {
                callback();
            }

            yield return null;
            
        }

        private void Update()
        {
            this.UpdateProgressBar();
            this.UpdateProgressText();
        }

        private void UpdateProgressBar()
        {
            if (progressBar == null)
            {
                return;
            }
            // Zero or negative totals show an empty bar instead of dividing by zero; otherwise 3
            // of 4 complete gives 0.75.
            if (this.downloader.DownloadingCount <= 0)
            {
                progressBar.Progress = 0;
            }
            else
            {
                progressBar.Progress = ((float)this.downloader.CompleteCount) / ((float)this.downloader.DownloadingCount);
            }
        }

        private void UpdateProgressText()
        {
            if (progressText == null)
            {
                return;
            }

            // Shown as completed over total, for example 3/4.
            progressText.text = this.downloader.CompleteCount + "/" + this.downloader.DownloadingCount;
        }
    }
}
