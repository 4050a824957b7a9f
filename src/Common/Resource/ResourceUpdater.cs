/*
 * Brings one local SQLite resource file up to the version the server lists. UpdateResourceAsync
 * turns the version info into a file name, local path and URL. It finishes immediately when the
 * local file's MD5 already equals the hash in the URL's file name. Otherwise it closes the
 * database that holds the file open and downloads it, with up to MaxRetryCount attempts. Each
 * attempt overwrites the file and re-checks the hash. On a match the cached local hash is
 * refreshed and onSuccess runs; after the last failed attempt onFailure runs.
 */
using System;
using System.Collections;
using System.IO;
using Belretec.Common.Cache;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Elrezo;
using Elrezo.Concurrent;
using Elrezo.Extensions;
using Elrezo.FileIO;
using UnityEngine.Networking;
using Belretec.Network;
using Belretec.Common.Utils;
using Belretec.Common.Storage;
using System.Collections.Generic;

namespace Belretec.Common.Resource
{
    public class ResourceUpdater : UnityEngine.MonoBehaviour
    {
        private const int MaxRetryCount = 5;

        /// <summary>
        /// Matches on file names, not resource names; any other name is ignored. Closing releases
        /// the file so it can be overwritten.
        /// </summary>
        private void CloseDBIfOpen(string resourceName)
        {
            switch (resourceName)
            {
                case "Resource.sqlite":
                    OneSceneSingletonMonoBehaviour<Belretec.Common.Storage.StorageRoot>.Instance.CloseDB();
                    break;
                case "Bundle.sqlite":
                    OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.AssetBundleList.CloseDB();
                    break;
                case "RawData.sqlite":
                    OneSceneSingletonMonoBehaviour<AssetFileLoaders.AssetDownloadManager>.Instance.RawDataList.CloseDB();
                    break;
            }
        }

        public IEnumerator UpdateResourceAsync(ResourceVersionInfo info, Action onSuccess = null, Action onFailure = null)
        {
            var resourceFileName = ResourceVersionUtility.GetResourcereFileName(info);
            var resourcePath = ResourceVersionUtility.GetResourcePath(resourceFileName);
            var url = ResourceVersionUtility.GetResourceURL(resourceFileName, info.version);

            if (ResourceVersionUtility.HasLatestResource(resourceFileName, url))
            {
                Debug.Log("skip update " + resourcePath);
                onSuccess.SafeCall();
                yield break;
            }

            // Must run before the download, because DownloadResource rewrites the file the
            // database may be holding.
            CloseDBIfOpen(resourceFileName);

            Debug.Log("download {0}".Fmt(resourceFileName));

            // info.resourceName (e.g. "bundle") keys the hash cache, while resourceFileName (e.g.
            // "Bundle.sqlite") names the file on disk.
            yield return StartCoroutine(FireDownloadResource(info.resourceName, resourceFileName, url, onSuccess, onFailure));
        }

        private IEnumerator FireDownloadResource(string resourceName, string resourceFileName, string url, Action onSuccess, Action onFailure)
        {
            for (int i = 1; i <= MaxRetryCount; i++)
            {
                Debug.Log("download {0} from {1}. try {2}".Fmt(resourceFileName, url, i));
                yield return StartCoroutine(DownloadResource(resourceFileName, url));

                // A failed download writes nothing and a corrupt one fails the hash check, so both
                // lead to another attempt, with no delay between tries.
                if (ResourceVersionUtility.HasLatestResource(resourceFileName, url))
                {
                    // Refreshes the cached hash that HasAllResources reads, so later checks see
                    // the new file.
                    ResourceVersionUtility.UpdateLocalResourceHashCache(resourceName);
                    onSuccess.SafeCall();
                    yield break;
                }
            }

            Debug.LogError("cannot download latest " + resourceFileName);
            onFailure.SafeCall();
        }

        private IEnumerator DownloadResource(string resourceFileName, string url)
        {
            using (var www = new UnityEngine.WWW(url))
            {
                yield return www;
                // A null or empty error string means the request succeeded.
                if (!www.error.IsNullOrEmpty())
                {
                    Debug.LogError("WWW download had an error : " + url + " : " + www.error);
                    yield break;
                }

                // Replaces the whole file with the downloaded bytes.
                File.WriteAllBytes(ResourceVersionUtility.GetResourcePath(resourceFileName), www.bytes);
                Debug.Log("updated resource " + resourceFileName);
            }
        }
    }
}
