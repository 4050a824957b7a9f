/*
 * Singleton MonoBehaviour that coordinates asset-bundle and raw-data downloads. Awake builds the
 * shared version list, the raw-data list and the raw-data loader, then calls a mode setter. That
 * setter installs the bundle list, the bundle loader, the hasLatestVersion and hasRawLatestVersion
 * predicates and the CleanCache delegate, and the rest of the class works through these. Awake
 * selects only the own-management mode. LoadAsync registers a request, resolves its model and
 * polls every frame until the loader calls back. DownloadAssets queues every model that is not
 * current and counts completions each frame until all are done or the download controller reports
 * an error.
 */
using Belretec.Common;
using Belretec.Common.Utils;
using AssetFileLoaders.Models;
using System;
using System.Collections;
using System.IO;
using Elrezo;
using UnityEngine;

namespace AssetFileLoaders
{
    public class NotFoundAssetBundleModelException : Exception
    {
        public NotFoundAssetBundleModelException(string message) : base(message)
        {
        }
    }

    public class AssetDownloadManager : IndependentSingletonMonoBehaviour<AssetDownloadManager>, IAutoCreate
    {
        /// <summary>
        /// 2592000 seconds is 30 days (30 × 24 × 3600). It is both the default and the upper bound
        /// for cachedSeconds.
        /// </summary>
        const int maxCachedSeconds = 2592000;
        const int minCachedSeconds = 1;

        /// <summary>
        /// OnValidate clamps this to the range 1 to 2592000. Only cache mode applies it, through
        /// Caching.expirationDelay.
        /// </summary>
        public int cachedSeconds = maxCachedSeconds;

        public AbstractAssetBundleList AssetBundleList
        {
            get { return assetBundleList; }
        }

        public AbstractAssetBundleLoader AssetBundleLoader
        {
            get { return assetBundleLoader; }
        }

        public DBRawDataList RawDataList
        {
            get { return rawDataList; }
        }

        public RawDataLoader RawDataLoader
        {
            get { return rawdataLoader; }
        }

        /// <summary>
        /// True in both download modes and false in resource mode.
        /// </summary>
        public bool UseDownload
        {
            get;
            protected set;
        }

        public bool IsReady
        {
            get { return isReady; }
            protected set { isReady = value; }
        }

        public bool IsLoading
        {
            // True while either loader is busy.
            get { return assetBundleLoader.IsLoading || rawdataLoader.IsLoading; }
        }

        /// <summary>
        /// currentVersionList must be created first, because the raw-data loader and the lambdas
        /// installed by the mode setter capture it. IsReady is set only after everything is wired.
        /// </summary>
        protected virtual void Awake()
        {
            currentVersionList = new CurrentVersionList();
            rawDataList = new DBRawDataList();
            rawdataLoader = new RawDataLoader(currentVersionList, this);

            SetBundleWithOwnManageMode();

            IsReady = true;
        }

        void SetBundleWithCacheMode()
        {
            Caching.expirationDelay = cachedSeconds;
            assetBundleList = new DBAssetBundleList();
            assetBundleLoader = new AssetBundleLoader(model => new UnityCacheAssetBundleDownloadTask(model, this));
            // In cache mode a bundle is current when Unity's cache holds that URL at exactly this
            // Hash128.
            hasLatestVersion = model =>
            {
                var hash = model.GetHash128();
                var bundleURL = URLMaker.GetResourceURL(model.bundlePath, hash);
                return Caching.IsVersionCached(bundleURL, hash);
            };
            // Clears the version table and the downloaded raw-data directory, then returns Unity's
            // own cache-clean result.
            CleanCache = () =>
            {
                currentVersionList.CleanTable();
                if (Directory.Exists(RawDataDownloadTask.DownloadedDirPath))
                {
                    Directory.Delete(RawDataDownloadTask.DownloadedDirPath, true);
                }
                return Caching.CleanCache();
            };

            UseDownload = true;
            // Raw data counts as current when the version table records the model's MD5 for its
            // path.
            hasRawLatestVersion = model => currentVersionList.IsCurrentRawDataHash(model.rawDataPath, model.md5);

            Debug.Log("#AssetBundle# set using asset bundle with unity cache.");
        }

        void SetBundleWithOwnManageMode()
        {
            assetBundleList = new DBAssetBundleList();
            // The factory builds one task per model, and every task shares currentVersionList so
            // it can record the hash it stored.
            assetBundleLoader = new AssetBundleLoader(model => new OwnManagementAssetBundleDownloadTask(model, currentVersionList, this));
            // A bundle is current when the MD5 string of its Hash128 matches the one recorded for
            // its path.
            hasLatestVersion = model => currentVersionList.IsCurrentHash(model.bundlePath, model.GetHash128().ToMd5String());
            // Loaded bundles are released before their files are deleted, then the version table
            // is cleared so no entry points at a removed file. This deletes the whole raw-data
            // root directory, not just the download directory, and always reports success.
            CleanCache = () =>
            {
                AssetBundleLoader.ForceReleaseAllCache();
                AssetBundleLoader.CleanCache();
                currentVersionList.CleanTable();

                if (Directory.Exists(OwnManagementAssetBundleDownloadTask.DownloadedDirPath))
                {
                    Directory.Delete(OwnManagementAssetBundleDownloadTask.DownloadedDirPath, true);
                }

                if (Directory.Exists(RawDataDownloadTask.DownloadedDirPathRoot))
                {
                    Directory.Delete(RawDataDownloadTask.DownloadedDirPathRoot, true);
                }

                return true;
            };

            UseDownload = true;
            hasRawLatestVersion = model => rawdataLoader.IsDownloaded(model);

            Debug.Log("#AssetBundle# set using asset bundle with own manage.");
        }

        /// <summary>
        /// Loads from Resources instead of downloads; both predicates report every model as
        /// current, and cleaning does nothing.
        /// </summary>
        void SetResourceMode()
        {
            assetBundleList = new EmptyAssetBundleList();
            assetBundleLoader = new AssetBundleLoaderFromResource();
            hasLatestVersion = model => true;
            CleanCache = () => true;

            UseDownload = false;
            hasRawLatestVersion = model => true;

            Debug.Log("#AssetBundle# set using resources.");
        }

        void OnValidate()
        {
            // Runs when the value is edited in the Unity editor, so the inspector cannot set a
            // value outside 1 to 2592000.
            cachedSeconds = Mathf.Clamp(cachedSeconds, minCachedSeconds, maxCachedSeconds);
        }

        /// <summary>
        /// The base teardown runs first, then the version list is closed, cached bundles are
        /// released and the raw-data database is closed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            currentVersionList.Close();
            AssetBundleLoader.ForceReleaseAllCache();
            RawDataList.CloseDB();

            Debug.LogWarning("destroy asset bundle manager");
        }

        public IEnumerator LoadAsync<T>(string path, Action<Option<T>> onLoad) where T : UnityEngine.Object
        {
            // For an empty path it waits one frame before reporting None, so the callback never
            // runs in the same frame as the call.
            if (path.IsNullOrEmpty())
            {
                yield return null;
                onLoad.SafeCall(Option<T>.None());
                yield break;
            }

            // The lowered path is only logged; the request and lookup below use the original path.
            var loweredPath = path.ToLower();
            var loadedItemTemp = (T)null;

            Debug.LogFormat("#AssetBundle# asset bundle managaer  load async {0}", loweredPath);

            // Waits until the list has added the request, then asks it for the model. If no model
            // comes back, the path is unknown and the result is None.
            yield return assetBundleList.AddDownloadRequest(path, () => { });
            var downModelOpt = assetBundleList.GetDownloadModel(path);
            if (downModelOpt.IsNullOrEmpty())
            {
                onLoad.SafeCall(Option<T>.None());
                yield break;
            }


            // Both the success and the failure callback clear isLoading, so the loop below ends
            // either way. A successful call that delivers null is still reported as None.
            var isLoading = true;
            AssetBundleLoader.Load<T>(this, downModelOpt.Value, loadedItem =>
            {
                loadedItemTemp = loadedItem;
                isLoading = false;
            }, bundlePath =>
            {
                Debug.LogErrorFormat("asset bundle load failed: {0}", path);
                isLoading = false;
            });
            while (isLoading)
            {
                yield return null;
            }

            if (loadedItemTemp != null)
            {
                onLoad.SafeCall(new Some<T>(loadedItemTemp));
            }
            else
            {
                onLoad.SafeCall(Option<T>.None());
            }

            loadedItemTemp = null;
        }

        /// <summary>
        /// 画像のように、AssetBundleがアセットではなく、ファイルそのものが入っている場合にこちらを使う
        /// </summary>
        public IEnumerator LoadAsRawTexture(string path, Action<Option<Texture2D>> onLoad)
        {
            // The bundle stores the image file's bytes as a TextAsset. The 2x2 texture is a
            // placeholder that LoadImage resizes to the decoded image.
            yield return LoadAsync<TextAsset>(path, opt =>
            {
                if (opt.IsEmpty)
                {
                    onLoad.SafeCall(Option.None<Texture2D>());
                    return;
                }
                var texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
                texture.LoadImage(opt.Value.bytes);
                onLoad.SafeCall(Option.Some(texture));
            });
        }

        /// <summary>
        /// 画像のように、AssetBundleがアセットではなく、ファイルそのものが入っている場合にこちらを使う
        /// </summary>
        public IEnumerator LoadAsRawSprite(string path, Action<Option<Sprite>> onLoad)
        {
            yield return LoadAsRawTexture(path, opt =>
            {
                if (opt.IsEmpty)
                {
                    onLoad.SafeCall(Option.None<Sprite>());
                    return;
                }
                var texture = opt.Value;
                // The sprite covers the whole texture, with its pivot at the centre and 100 pixels
                // per unit.
                var sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100.0f);
                onLoad.SafeCall(Option.Some(sprite));
            });
        }

        /// <summary>
        /// RawDataをダウンロードする。
        /// </summary>
        public IEnumerator DownLoadRawData(string path)
        {
            // A null or empty path, or a path missing from the database, ends the routine without
            // downloading; only the missing case logs a warning.
            if (path.IsNullOrEmpty())
            {
                yield break;
            }

            var rawDataModelOpt = rawDataList.GetRawDataModel(path);
            if (rawDataModelOpt.IsEmpty)
            {
                Debug.LogWarningFormat("#RawData# {0} is none in database.", path);
                yield break;
            }
            var rawDataModel = rawDataModelOpt.Value;

            yield return rawdataLoader.AddDownloadRequestAsync(rawDataModel);
        }

        public IEnumerator LoadOrDownloadRawData(string path, Action<Option<byte[]>> onLoaded)
        {
            if (path.IsNullOrEmpty())
            {
                yield break;
            }

            var rawDataModelOpt = rawDataList.GetRawDataModel(path);
            if (rawDataModelOpt.IsEmpty)
            {
                Debug.LogWarningFormat("#RawData# {0} is none in database.", path);
                yield break;
            }
            var rawDataModel = rawDataModelOpt.Value;

            // The load starts only after the download request's enumerator has finished, so
            // LoadRawData reads the data that was just fetched.
            yield return rawdataLoader.AddDownloadRequestAsync(rawDataModel);

            yield return rawdataLoader.LoadRawData(rawDataModel, onLoaded);
        }

        /// <summary>
        /// The progress callbacks first receive the total and a zero, then each new count as items
        /// finish. onFinishDownload runs only when everything finished; after a controller error
        /// the routine waits for the error to clear and then exits without calling it.
        /// </summary>
        public IEnumerator DownloadAssets(DownloadTiming timing, Action<int> onGetMaxPreloadingCount, Action<int> onUpdateCurrentPreloadedCount, Action onFinishDownload)
        {
            Debug.Log("#AssetBundle# Start Download Assets.");

            var assetBundleModels = assetBundleList.GetNecessaryAssets(timing, hasLatestVersion);
            var rawdataModels = RawDataList.GetNecessaryAssets(timing, hasRawLatestVersion);

            assetBundleList.CacheAssetBundleModels(assetBundleModels);
            // For example, 3 outdated bundles and 2 raw files give a maximum of 5, and the loop
            // below runs until count reaches 5.
            var maxCount = assetBundleModels.Count + rawdataModels.Count;
            onGetMaxPreloadingCount.Invoke(maxCount);
            var count = 0;
            onUpdateCurrentPreloadedCount.Invoke(count);

            // Requests are queued only after the bundle loader reports it is ready.
            while (!assetBundleLoader.IsReady())
            {
                yield return null;
            }

            assetBundleModels.ForEach(model => assetBundleLoader.AddDownloadRequest(model));
            rawdataModels.ForEach(model => RawDataLoader.AddDownloadRequest(model));

            while (count < maxCount)
            {
                yield return null;

                // Finished models are collected and removed after ForEach, which keeps the list
                // unchanged while ForEach iterates it and stops a model from being counted again
                // on the next frame.
                var removingModels = new System.Collections.Generic.List<AssetBundleModel>();
                var downloadController = AssetDownloadController.Instance;
                if (downloadController.HasError)
                {
                    Debug.Log("#AssetBundle# Download Error.");
                    while (downloadController.HasError)
                    {
                        yield return null;
                    }
                    yield break;
                }

                assetBundleModels.ForEach(model =>
                {
                    if (!assetBundleLoader.IsDownloaded(model))
                    {
                        return;
                    }

                    count++;
                    onUpdateCurrentPreloadedCount.Invoke(count);
                    // Finished bundle requests are removed from the loader; raw-data requests are
                    // not removed here.
                    assetBundleLoader.RemoveDownloadRequest(model);
                    removingModels.Add(model);
                });

                removingModels.ForEach(removingModel =>
                {
                    assetBundleModels.Remove(removingModel);
                });

                var removingRawModels = new System.Collections.Generic.List<RawDataModel>();
                rawdataModels.ForEach(model =>
                {
                    if (!RawDataLoader.IsDownloaded(model))
                    {
                        return;
                    }

                    count++;
                    onUpdateCurrentPreloadedCount.Invoke(count);
                    removingRawModels.Add(model);
                });

                removingRawModels.ForEach(removingModel =>
                {
                    rawdataModels.Remove(removingModel);
                });
            }

            Debug.Log("#AssetBundle# End Download Assets.");

            onFinishDownload.Invoke();
        }

        /// <summary>
        /// Waits until both loaders are idle before unloading, so assets in the middle of loading
        /// are not unloaded.
        /// </summary>
        public IEnumerator UnloadUnusedAssets()
        {
            Debug.Log("#UnloadAsset# Start unloading.");
            while (IsLoading)
            {
                yield return null;
            }

            var ope = Resources.UnloadUnusedAssets();
            yield return ope;

            while (!ope.isDone)
            {
                yield return null;
            }

            Debug.Log("#UnloadAsset# Finish unloading.");
        }

        AbstractAssetBundleList assetBundleList;
        AbstractAssetBundleLoader assetBundleLoader;
        DBRawDataList rawDataList;
        RawDataLoader rawdataLoader;
        CurrentVersionList currentVersionList;
        bool isReady = false;

        /// <summary>
        /// Installed by the active mode setter, and replaced whenever another setter runs.
        /// </summary>
        public Func<bool> CleanCache;
        public Func<AssetBundleModel, bool> hasLatestVersion;
        public Func<RawDataModel, bool> hasRawLatestVersion;
    }
}
