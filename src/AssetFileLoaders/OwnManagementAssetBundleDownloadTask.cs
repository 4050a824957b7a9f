/*
 * Downloads one asset bundle, writes it under the temporary cache directory and loads it from that
 * file. The network is skipped when the version list already records the same hash and the file
 * exists. FireDownload picks the path and starts a coroutine on the supplied runner; results go
 * back through Downloaded or Postpone. SetRetry clears state before a postponed task is fired
 * again. The version list is updated only after a successful write, so it follows the file on
 * disk.
 */
using System;                                                                   // Exception向けusing
using System.Collections;                                                       // IEnumerator向けusing

using UnityEngine;                                                              // AssetBundle向けusing

using Belretec.Common;
using Belretec.Common.Utils;

using AssetFileLoaders.Models;

namespace AssetFileLoaders
{
    /// <summary>
    /// AssetBundleを自前でダウンロードしてファイルに保存し、ファイルから読み込むダウンロードタスク
    /// </summary>
    public class OwnManagementAssetBundleDownloadTask : AbstractAssetBundleDownloadTask
    {
        private static string downloadedDirPath = null; // ダウンロード済みの直接置かれているディレクトリパスこの下にABPath
        public static string DownloadedDirPath
        {
            get
            {
                if (downloadedDirPath == null)
                {
                    // Computed once and then reused by every task.
                    downloadedDirPath = System.IO.Path.Combine(Application.temporaryCachePath, "AssetBundles");
                }
                return downloadedDirPath;
            }
        }

        private bool isDownloading;

        protected Hash128 downloadingBundleHash; // ダウンロード対象のハッシュ値
        private AssetBundle bundle;
        private CurrentVersionList versionList;

        public OwnManagementAssetBundleDownloadTask(AssetBundleModel assetBundleModel, CurrentVersionList versionList, MonoBehaviour coroutineRunner)
        {
            this.downloadingPath = assetBundleModel.bundlePath;
            this.downloadingBundleHash = assetBundleModel.GetHash128();
            // The URL comes from both path and hash, so a changed hash gives a new URL and a
            // separate key in AssetDownloadController.
            this.downloadingURL = CreateURL(this.downloadingPath, this.downloadingBundleHash);

            this.versionList = versionList;

            this.coroutineRunner = coroutineRunner;

            // CreateDirectory returns quietly when the folder already exists, so each new task can
            // call it.
            System.IO.Directory.CreateDirectory(DownloadedDirPath);
            this.isDownloading = false;
        }

        public override bool IsDownloading
        {
            get
            {
                return this.isDownloading;
            }
        }

        public override void FireDownload()
        {
            // The local file is the bundle path plus ".asset" under DownloadedDirPath; the
            // recorded hash and the file must both match to skip the download.
            string filePath = System.IO.Path.Combine(DownloadedDirPath, this.DownloadingPath) + ".asset";
            try
            {
                if (
                        this.versionList.IsCurrentHash(this.DownloadingPath, this.downloadingBundleHash.ToMd5String())
                        && System.IO.File.Exists(filePath)
                   )
                {
                    coroutineRunner.StartCoroutine(LoadAssetBundleFromFile(filePath));
                    return;
                }
                else
                {
                    coroutineRunner.StartCoroutine(StartDownload(filePath));
                }
            }
            catch (Exception e)
            {
                // Any exception while checking or starting becomes a postpone, so the controller
                // decides whether to retry.
                Debug.LogException(e);
                this.Postpone();
                this.unloadImmediately = false;
                this.isDownloading = false;
            }
        }

        private IEnumerator StartDownload(string target)
        {
            Debug.LogFormat("#AssetBundle# Start download: {0}", this.DownloadingURL);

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

            // A failed download leaves data null; the failure callback has already postponed, so
            // the coroutine only stops here.
            if (data == null)
            {
                yield break;
            }

            // The hash is recorded only after the write succeeds, so a partial file is never
            // marked current. A write failure ends the coroutine without loading.
            bool writeFailed = false;
            yield return FileUtils.WirteBytesAsync(target, data, () =>
            {
                this.versionList.SetDownloadedHash(this.DownloadingPath, this.downloadingBundleHash.ToMd5String());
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

            // Loading runs inside this coroutine, so isDownloading stays true until the bundle is
            // loaded.
            yield return LoadAssetBundleFromFile(target);
        }

        private IEnumerator LoadAssetBundleFromFile(string target)
        {
            Debug.LogFormat("#AssetBundle# Start Load From File: {0}", target);

            var request = AssetBundle.LoadFromFileAsync(target);
            while (!request.isDone)
            {
                yield return null;
            }
            this.bundle = request.assetBundle;
            // A file that will not load as a bundle is postponed; since its hash is already
            // recorded, the retry takes the load-from-file path again.
            if (this.bundle == null)
            {
                this.Postpone();
            }
            else if (!this.unloadImmediately)
            {
                this.Downloaded();
            }
            else
            {
                // With unloadImmediately set the bundle is unloaded at once, and neither
                // Downloaded nor Postpone is called.
                this.bundle.Unload(false);
            }
            this.unloadImmediately = false;
            this.isDownloading = false;

            Debug.LogFormat("#AssetBundle# Finish Load From File: {0}", target);
        }

        public override void SetRetry()
        {
            this.unloadImmediately = false;
            // Clearing the bundle makes GetAssetBundle return null until the retry loads again.
            this.bundle = null;
            this.isDownloading = false;
        }

        public override AssetBundle GetAssetBundle()
        {
            return this.bundle;
        }
    }
}
