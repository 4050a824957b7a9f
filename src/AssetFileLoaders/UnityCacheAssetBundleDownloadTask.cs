using System;                                                                   // Exception向けusing
using System.Collections;                                                       // IEnumerator向けusing

using UnityEngine;                                                              // Caching.enabled, WWW

using Belretec.Common;

using AssetFileLoaders.Models;

namespace AssetFileLoaders
{
    public class UnityCacheAssetBundleDownloadTask : AbstractAssetBundleDownloadTask
    {
        private AssetBundle bundle = null;

        protected Hash128 downloadingBundleHash; // ダウンロード対象のハッシュ値
        protected WWW     www;                   // ダウンロード用
        protected bool    isCompleted = false;   // ダウンロードが完了したか

        public UnityCacheAssetBundleDownloadTask(AssetBundleModel assetBundleModel, MonoBehaviour coroutineRunner)
        {
            this.downloadingPath = assetBundleModel.bundlePath;
            this.downloadingBundleHash = assetBundleModel.GetHash128();
            this.downloadingURL = CreateURL(this.downloadingPath, this.downloadingBundleHash);

            this.coroutineRunner = coroutineRunner;
        }

        public override bool IsDownloading
        {
            get
            {
                return !(this.www == null);
            }
        }

        /// <summary>
        /// ダウンロード発砲。
        /// </summary>
        public override void FireDownload()
        {
            // A second fire while a WWW exists is ignored.
            if (this.IsDownloading)
            {
                return;
            }

            try
            {
                this.www = WWW.LoadFromCacheOrDownload(this.downloadingURL, this.downloadingBundleHash);
                this.coroutineRunner.StartCoroutine(this.WaitTask());
                Debug.LogFormat("#AssetBundle# Start download: {0}", this.downloadingURL);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                // Disposing clears www, so IsDownloading reads false and a later FireDownload can
                // start again.
                this.DisposeWWW();
            }
        }

        /// <summary>
        /// ダウンロードにかかったリソース解放
        /// </summary>
        protected void DisposeWWW()
        {
            if (this.www != null)
            {
                this.www.Dispose();
                this.www = null;
            }
        }

        /// <summary>
        /// downloadedのチェック用コルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator WaitTask()
        {
            while (!this.CheckDownloaded())
            {
                yield return null;
            }
        }

        public bool IsCashingReady()
        {
            return Caching.enabled && Caching.ready;
        }

        protected bool CheckDownloaded()
        {
            // Without a WWW there is nothing to poll, so the stored isCompleted flag is returned;
            // SetRetry sets it to false.
            if (this.www == null)
            {
                return this.isCompleted;
            }

            // The error is checked before isDone, so a request that fails is postponed as soon as
            // its error text appears.
            if (this.www.error.IsNullOrEmpty())
            {
                if (!this.www.isDone)
                {
                    return false;
                }

                this.bundle = this.www.assetBundle;
                if (!this.unloadImmediately)
                {
                    this.Downloaded();
                }
                else
                {
                    // The bundle is no longer wanted, so it is unloaded instead of being reported.
                    this.bundle.Unload(false);
                }
                Debug.LogFormat("#AssetBundle# Finish download: {0}", this.downloadingURL);
            }
            else
            {
                this.Postpone();
                Debug.LogErrorFormat("WWW download had an error: {0} : {1} : isDone {2}", this.downloadingURL, this.www.error, this.www.isDone);
            }
            this.unloadImmediately = false;
            // Disposing makes IsDownloading false, and returning true ends the WaitTask loop.
            this.DisposeWWW();

            return true;
        }

        public override void SetRetry()
        {
            this.isCompleted = false;
            this.unloadImmediately = false;
            this.bundle = null;
            // Disposing any leftover WWW lets the next FireDownload pass its IsDownloading check.
            this.DisposeWWW();
        }

        public override AssetBundle GetAssetBundle()
        {
            return this.bundle;
        }
    }
}
