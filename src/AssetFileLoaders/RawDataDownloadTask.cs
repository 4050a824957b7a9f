/*
 * Downloads one raw binary file into the temporary cache directory. The network is skipped when
 * the version list records the same md5 for the path and the file already exists. Nothing is
 * loaded afterwards: success means the file is on disk and is reported through Downloaded, while
 * failures go through Postpone. The cached case reports Downloaded synchronously from
 * FireDownload, before any coroutine runs.
 */
using System;                       // Exception向けusing
using System.Collections;           // IEnumerator向けusing
using System.IO;
using Belretec.Common.Utils;
using AssetFileLoaders.Models;

using UnityEngine;                  // MonoBehaviour向けのusing

namespace AssetFileLoaders
{
    /// <summary>
    /// 単なるバイナリをパスを指定してダウンロードするタスク
    /// AssetBundle以外のものを扱うため毎回WWWを開始しているので比較的重い。
    /// </summary>
    public class RawDataDownloadTask : AbstractDownloadTask
    {
        private static string downloadedDirPathRoot = null;
        public static string DownloadedDirPathRoot
        {
            get
            {
                if (downloadedDirPathRoot == null)
                {
                    // Root of the raw data cache; this class places files only in the
                    // Sounds/Download folder below it.
                    downloadedDirPathRoot = Path.Combine(Application.temporaryCachePath, "RawDatas");
                }
                return downloadedDirPathRoot;
            }
        }

        private static string downloadedDirPath = null;
        public static string DownloadedDirPath
        {
            get
            {
                if (downloadedDirPath == null)
                {
                    // FireDownload joins the raw data path to this folder by plain string
                    // concatenation, not Path.Combine.
                    downloadedDirPath = Path.Combine(Application.temporaryCachePath, "RawDatas/Sounds/Download");
                }
                return downloadedDirPath;
            }
        }

        private bool isDownloading;

        private CurrentVersionList versionList;

        /// <summary>
        /// md5 compared against the version list before downloading and recorded there after a
        /// successful write.
        /// </summary>
        public string rawDataHash; // ダウンロード対象のハッシュ値

        public RawDataDownloadTask(RawDataModel rawDataModel, CurrentVersionList versionList, MonoBehaviour coroutineRunner)
        {
            this.downloadingPath = rawDataModel.rawDataPath;

            this.rawDataHash = rawDataModel.md5;

            this.versionList = versionList;

            this.coroutineRunner = coroutineRunner;
            System.IO.Directory.CreateDirectory(DownloadedDirPath);

            // Passing through System.Uri yields the absolute, escaped form, and the controller
            // keys the task on that exact string.
            this.downloadingURL = new System.Uri(URLMaker.GetRawDataURL(this.downloadingPath, this.rawDataHash)).AbsoluteUri;

            this.isDownloading = false;
        }

        /// <summary>
        /// ダウンロードタスクからfireされたかどうか
        /// </summary>
        public override bool IsDownloading
        {
            get
            {
                return this.isDownloading;
            }
        }

        /// <summary>
        /// ダウンロードをBeginする。
        /// </summary>
        public override void FireDownload()
        {
            string filePath = DownloadedDirPath + this.downloadingPath;
            if (
                    this.versionList.IsCurrentRawDataHash(this.downloadingPath, this.rawDataHash)
                    && System.IO.File.Exists(filePath)
               )
            {
                // When the file is already current, this reports it as downloaded and returns
                // without starting a new download.
                this.Downloaded();
                return;
            }

            // Only starting the coroutine is guarded here; failures inside it are handled by the
            // download and write callbacks.
            try
            {
                coroutineRunner.StartCoroutine(this.StartDownload(filePath));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                this.Postpone();
                this.unloadImmediately = false;
                this.isDownloading = false;
            }
        }

        /// <summary>
        /// ダウンロード実行
        /// </summary>
        private IEnumerator StartDownload(string target)
        {
            Debug.LogFormat("#RawData# Start download: {0}", this.DownloadingURL);

            this.isDownloading = true;

            byte[] data = null;

            yield return WWWUtils.WWWDownload(this.DownloadingURL, bytes =>
            {
                data = bytes;
            }, () =>
            {
                this.Postpone();
                this.unloadImmediately = false;
                this.isDownloading = false;
            }, 10f);

            // Null data means the download callback failed and has already postponed the task.
            if (data == null)
            {
                yield break;
            }

            // The hash is recorded only after a successful write. A write failure ends the
            // coroutine without reporting the file as downloaded.
            bool writeFailed = false;
            yield return FileUtils.WirteBytesAsync(target, data, () =>
            {
                this.versionList.SetDownLoadedRawDataHash(this.DownloadingPath, this.rawDataHash);
            }, () =>
            {
                this.Postpone();
                this.unloadImmediately = false;
                this.isDownloading = false;
                writeFailed = true;
            });            

            if (writeFailed)
            {
                yield break;
            }

            // With unloadImmediately set, the file stays written and its hash recorded, but
            // Downloaded is not reported.
            if (!this.unloadImmediately)
            {
                this.Downloaded();
            }

            // Reset here on success; the failure paths reset the same flags in their own
            // callbacks.
            this.unloadImmediately = false;
            this.isDownloading = false;

            Debug.LogFormat("#RawData# End download: {0}", this.DownloadingURL);
        }

        /// <summary>
        /// リトライ用のもの、リセット用処理
        /// </summary>
        public override void SetRetry()
        {
            // No bundle is held here, so only the flags are cleared; the next FireDownload checks
            // the version list and file again.
            this.unloadImmediately = false;
            this.isDownloading = false;
        }
    }
}
