/*
 * Holds one loaded AssetBundle with its model and a reference count, and unloads the bundle when
 * the last reference goes. The RemoveRef that brings the count to zero or below unloads the bundle
 * and then invokes onRelease. SetAssetBundle marks the download finished even when passed null.
 * ForceRelease unloads without touching the count or the callback.
 */
using System;                                                                   // Action向けusing

using AssetFileLoaders.Models;

using UnityEngine;

namespace AssetFileLoaders
{
    public class AssetBundleCache
    {
        public AssetBundleModel AssetBundleModel { get; protected set; } // assetbundle定義

        public AssetBundle AssetBundle { get; protected set; } // ダウンロードしたassetbundleインスタンス

        private int    referenceCount; // ダウンロード開始から参照されている数減らしたら消えるように
        private Action onRelease;      // 誰からも使われなくなったらやるコールバック
        private bool   isDownloaded;   // set when the download has finished, even one that gave no AssetBundle

        /// <summary>
        /// assetbundle1つと同じnameのキャッシュ持ち
        /// </summary>
        /// <param name="assetBundleModel"></param>
        /// <param name="onRelease"></param>
        public AssetBundleCache(AssetBundleModel assetBundleModel, Action onRelease)
        {
            this.AssetBundleModel = assetBundleModel;
            this.AssetBundle = null;
            this.onRelease = onRelease;
            // Starts at 1 for the creator, so a single RemoveRef with no AddRef releases the
            // cache.
            this.referenceCount = 1;
        }

        public void SetAssetBundle(AssetBundle assetBundle)
        {
            this.AssetBundle = assetBundle;
            this.isDownloaded = true;
        }

        /// <summary>
        /// この関数呼んでからAssetBundleが渡ってくるまでに消されるとキャッシュが参照切れてる可能性あり
        /// </summary>
        public void AddRef()
        {
            this.referenceCount++;
        }

        public void RemoveRef()
        {
            this.referenceCount--;
            // Any count above zero keeps the bundle, so each AddRef must be matched by one
            // RemoveRef; extra calls drive it negative and call onRelease again.
            if (this.referenceCount > 0)
            {
                return;
            }

            this.ReleaseAssetBundle();
            this.onRelease();
        }

        public bool IsDownloaded
        {
            get
            {
                return this.isDownloaded;
            }
        }

        /// <summary>
        /// 強制解放用
        /// </summary>
        public void ForceRelease()
        {
            this.ReleaseAssetBundle();
        }

        private void ReleaseAssetBundle()
        {
            if (this.AssetBundle != null)
            {
                // Unload(false) drops the bundle but leaves objects already loaded from it alive.
                this.AssetBundle.Unload(false);
            }
            this.AssetBundle = null;
        }
    }
}
