/*
 * Bundle list that uses no database: every query reports nothing to download, caching and closing
 * do nothing, and any path resolves to a download model with an empty bundle and no dependences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elrezo;
using AssetFileLoaders.Models;

namespace AssetFileLoaders
{
    public class EmptyAssetBundleList : AbstractAssetBundleList
    {
        public EmptyAssetBundleList()
        {
        }

        /// <summary>
        /// Waits one frame and never calls onFailedLoad.
        /// </summary>
        public override IEnumerator AddDownloadRequest(string path, Action onFailedLoad)
        {
            yield return null;
        }

        public override List<AssetBundleModel> GetNecessaryAssets(DownloadTiming timing, Func<AssetBundleModel, bool> hasLatestVersion)
        {
            return new List<AssetBundleModel>();
        }

        public override void CacheAssetBundleModels(IEnumerable<string> requests)
        {
        }

        public override void CacheAssetBundleModels(List<AssetBundleModel> models)
        {
        }

        public override bool IsNeedDownload(DownloadTiming timing, Func<AssetBundleModel, bool> hasLatestVersion)
        {
            return false;
        }

        public override void CloseDB()
        {
        }

        public override Option<DownloadModel> GetDownloadModel(string path)
        {
            // The path is passed through unchanged, not lowered or prefixed as in the
            // database-backed list.
            var downloadModel = new DownloadModel(new AssetBundleModel(), path, new List<AssetBundleModel>());

            return Option.Some(downloadModel);
        }
    }
}
