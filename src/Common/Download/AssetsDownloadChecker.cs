using System;
using System.Collections;
using AssetFileLoaders;
using UnityEngine;

namespace Belretec.Common.Download
{
    /// <summary>
    /// Tells whether the asset bundles and raw data of a download timing are all current. The
    /// callback gets true when nothing needs downloading.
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
        /// Waits until the download manager has set up its lists.
        /// </summary>
        public static IEnumerator Check(DownloadTiming timing, Action<bool> onChecked)
        {
            var manager = AssetDownloadManager.Instance;
            while (!manager.IsReady)
            {
                yield return null;
            }
            onChecked.SafeCall(IsCompleted(manager, timing));
        }

        public static bool IsCompleted(AssetDownloadManager manager, DownloadTiming timing)
        {
            return !manager.AssetBundleList.IsNeedDownload(timing, manager.hasLatestVersion)
                && !manager.RawDataList.IsNeedDownload(timing, manager.hasRawLatestVersion);
        }
    }
}
