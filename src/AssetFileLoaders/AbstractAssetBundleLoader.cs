using AssetFileLoaders.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetFileLoaders
{
    /// <summary>
    /// Base for loaders that fetch an asset's bundle and its dependencies, then load the asset in a
    /// coroutine; subclasses supply the download and load steps.
    /// </summary>
    public abstract class AbstractAssetBundleLoader
    {
        private int loadingCount = 0;

        protected abstract bool IsDownloadCompleted(DownloadModel downloadModel);
        protected abstract void RequestMainBundleWithDependence(DownloadModel downloadModel);
        protected abstract IEnumerator LoadAssetAsync<T>(DownloadModel downloadModel, Action<T> onLoad, Action onFailed) where T : UnityEngine.Object;

        public abstract void CleanCache();
        public abstract bool IsReady();

        public abstract void AddDownloadRequest(AssetBundleModel model);
        public abstract bool IsDownloaded(AssetBundleModel model);
        public abstract void RemoveDownloadRequest(AssetBundleModel model);

        public virtual void ForceReleaseAllCache()
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// True while any Load call has started and neither its onLoaded nor its onFailed callback
        /// has yet run.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return loadingCount > 0;
            }
        }

        /// <summary>
        /// The coroutine runs on the given MonoBehaviour, so it stops if that object is disabled or
        /// destroyed. The count goes up here and down inside the success or failure callback.
        /// </summary>
        public void Load<T>(MonoBehaviour mb, DownloadModel downloadModel, Action<T> onLoaded, Action<string> onFailed) where T : UnityEngine.Object
        {
            loadingCount++;
            mb.StartCoroutine(LoadAsync<T>(downloadModel, (obj) =>
            {
                onLoaded.SafeCall(obj);
                loadingCount--;
            }, (path) =>
            {
                onFailed.SafeCall(path);
                loadingCount--;
            }));
        }

        /// <summary>
        /// Requests the bundle with its dependencies, waits until the download is complete, then
        /// loads the asset; onFailed receives the bundle path.
        /// </summary>
        private IEnumerator LoadAsync<T>(DownloadModel downloadModel, Action<T> onLoaded, Action<string> onFailed) where T : UnityEngine.Object
        {
            RequestMainBundleWithDependence(downloadModel);

            // A do-while yields at least one frame even when the download is already complete.
            do
            {
                yield return null;
            } while (!IsDownloadCompleted(downloadModel));

            // Read before the nested load, so the failure callback reports the path of the model
            // that was requested.
            var bundlePath = downloadModel.BundlePath;

            yield return LoadAssetAsync<T>(downloadModel, (obj) =>
            {
                onLoaded.SafeCall(obj);
            }, () =>
            {
                onFailed.SafeCall(bundlePath);
            });
        }
    }
}
