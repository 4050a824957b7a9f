using System;
using System.Collections;
using AssetFileLoaders;
using Belretec.Common.Resource;
using Belretec.Network;
using Belretec.Network.API.Models.Responses;
using Elrezo.Concurrent;
using UnityEngine;

namespace Belretec.Common.Download
{
    /// <summary>
    /// Brings the resource databases (Resource, Bundle and RawData) up to the server's versions,
    /// then tells whether the asset bundles and raw data of a download timing are all current.
    /// The callback gets true when nothing needs downloading. When the versions or a database
    /// cannot be fetched, the scene's error handler takes over and the callback is not called.
    /// </summary>
    public class AssetsDownloadChecker : MonoBehaviour
    {
        public IEnumerator CheckPreload(Action<bool> onChecked)
        {
            return Check(DownloadTiming.Preload, onChecked);
        }

        public IEnumerator CheckTutorial(Action<bool> onChecked)
        {
            return Check(DownloadTiming.Tutorial, onChecked);
        }

        public IEnumerator CheckAll(Action<bool> onChecked)
        {
            return Check(DownloadTiming.All, onChecked);
        }

        /// <summary>
        /// The lists are read from Bundle.sqlite and RawData.sqlite, so those are updated first.
        /// </summary>
        private IEnumerator Check(DownloadTiming timing, Action<bool> onChecked)
        {
            var isUpdated = false;
            yield return StartCoroutine(UpdateResources(() => isUpdated = true));
            if (!isUpdated)
            {
                yield break;
            }

            var manager = AssetDownloadManager.Instance;
            while (!manager.IsReady)
            {
                yield return null;
            }
            onChecked.SafeCall(IsCompleted(manager, timing));
        }

        /// <summary>
        /// ResourceUpdater skips a file whose hash already matches its version and closes the
        /// database of a file before writing it.
        /// </summary>
        private IEnumerator UpdateResources(Action onUpdated)
        {
            VersionAllResponseInfo versions = null;
            yield return NetworkMaster.Instance.ResourceManager.VersionAll().CoComplete((Result<VersionAllResponseInfo> result) =>
            {
                versions = result.Success ? result.Result : null;
            });
            if (versions == null)
            {
                yield break;
            }

            var updater = GetComponent<ResourceUpdater>();
            if (updater == null)
            {
                updater = gameObject.AddComponent<ResourceUpdater>();
            }
            foreach (var info in versions.resourceVersions)
            {
                var isFailed = false;
                yield return StartCoroutine(updater.UpdateResourceAsync(info, null, () => isFailed = true));
                if (isFailed)
                {
                    NetworkMaster.Instance.APIErrorHandler.OnAssetDownloadError();
                    yield break;
                }
            }
            onUpdated.SafeCall();
        }

        private static bool IsCompleted(AssetDownloadManager manager, DownloadTiming timing)
        {
            return !manager.AssetBundleList.IsNeedDownload(timing, manager.hasLatestVersion)
                && !manager.RawDataList.IsNeedDownload(timing, manager.hasRawLatestVersion);
        }
    }
}
