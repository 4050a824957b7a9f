/*
 * Resolves asset paths to DownloadModel values, each holding the containing bundle and all bundles
 * it depends on transitively, from a SQLite file of bundle, containment and dependence tables,
 * caching every row it reads in dictionaries. AddDownloadRequest coroutines put paths in a shared
 * set, wait one frame, and resolve them as one batch: containment rows first, then the full
 * dependence closure, then bundle rows, and last a DownloadModel or None per path.
 * GetDownloadModel reads only these caches, so a path that has not been through a batch gives
 * None. CloseDB drops the connection, table operations and caches, and later access reopens them
 * lazily.
 */
using AssetFileLoaders.Models;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elrezo;
using Elrezo.FileIO;
using Elrezo.Sqlite;
using System;
using System.Collections;

namespace AssetFileLoaders
{
    public class DBAssetBundleList : AbstractAssetBundleList
    {
        /// <summary>
        /// Opened lazily by Database and set to null by CloseDB; the three table operations below
        /// are tied to it and reset with it.
        /// </summary>
        DB dbForAssets;

        /// <summary>
        /// Bundle rows keyed by bundlePath; once present an entry is never overwritten, see
        /// CacheAssetBundleModel.
        /// </summary>
        Dictionary<string, AssetBundleModel> assetBundleModelCache;
        /// <summary>
        /// Dependence rows keyed by the depending bundlePath. A queried bundle with no dependences
        /// still gets an empty list, which lets EnumerateDependenceRecursive tell "no dependences"
        /// from "not loaded".
        /// </summary>
        Dictionary<string, List<AssetDependenceModel>> assetDependenceModelCache;
        /// <summary>
        /// Containment rows keyed by asset filePath; GetDownloadModel accepts a path only when its
        /// list has exactly one entry.
        /// </summary>
        Dictionary<string, List<ContainAssetsModel>> assetBundlePathCache;

        /// <summary>
        /// Result per lowered request path, None included, so a path that failed to resolve is not
        /// queried again until InitCache.
        /// </summary>
        Dictionary<string, Option<DownloadModel>> downloadModelCache;
        /// <summary>
        /// Lowered paths waiting for the next batch, shared by every running AddDownloadRequest
        /// coroutine and cleared by whichever one runs the batch.
        /// </summary>
        HashSet<string> downloadModelRequests;

        TableOperation<AssetBundleModel> assetBundleTableOperation;
        TableOperation<AssetDependenceModel> assetDependenceTableOperation;
        TableOperation<ContainAssetsModel> containAssetTableOperation;

        public DBAssetBundleList()
        {
            InitCache();
        }

        static string BundleSqlitePath
        {
            get
            {
                return Dir.ResourceDir.GetAbsolutePath("Bundle.sqlite");
            }
        }

        public DB Database
        {
            get
            {
                if (dbForAssets != null)
                {
                    return dbForAssets;
                }

                dbForAssets = new DB(BundleSqlitePath);
                return dbForAssets;
            }
        }

        /// <summary>
        /// Created from Database on first use, so reading it after CloseDB reopens the file; the
        /// two getters below work the same way.
        /// </summary>
        TableOperation<AssetBundleModel> AssetBundleTableOperation
        {
            get
            {
                if (assetBundleTableOperation != null)
                {
                    return assetBundleTableOperation;
                }

                assetBundleTableOperation = Database.GetOperation<AssetBundleModel>();
                return assetBundleTableOperation;
            }
        }

        TableOperation<AssetDependenceModel> AssetDependenceTableOperation
        {
            get
            {
                if (assetDependenceTableOperation != null)
                {
                    return assetDependenceTableOperation;
                }

                assetDependenceTableOperation = Database.GetOperation<AssetDependenceModel>();
                return assetDependenceTableOperation;
            }
        }

        TableOperation<ContainAssetsModel> ContainAssetTableOperation
        {
            get
            {
                if (containAssetTableOperation != null)
                {
                    return containAssetTableOperation;
                }

                containAssetTableOperation = Database.GetOperation<ContainAssetsModel>();
                return containAssetTableOperation;
            }
        }

        public override void CloseDB()
        {
            if (dbForAssets == null)
            {
                return;
            }

            dbForAssets.Close();
            dbForAssets = null;
            assetBundleTableOperation = null;
            assetDependenceTableOperation = null;
            containAssetTableOperation = null;

            // DBを閉じた時はキャッシュをクリアする.
            InitCache();
        }

        public void InitCache()
        {
            assetBundleModelCache = new Dictionary<string, AssetBundleModel>();
            assetDependenceModelCache = new Dictionary<string, List<AssetDependenceModel>>();
            assetBundlePathCache = new Dictionary<string, List<ContainAssetsModel>>();
            downloadModelCache = new Dictionary<string, Option<DownloadModel>>();
            downloadModelRequests = new HashSet<string>();
        }

        /// <summary>
        /// Doubles each quote so the value can sit inside a literal of that quote, e.g. it's with '
        /// becomes it''s; null stays null.
        /// </summary>
        static string EscapeQuote(string value, string quote)
        {
            return value == null ? null : value.Replace(quote, quote + quote);
        }

        /// <summary>
        /// Queries one asset path and caches its rows only when at least one is found; with no rows
        /// it logs and returns a new empty list without caching, so the next call queries again.
        /// </summary>
        List<ContainAssetsModel> CacheContainAssetsModel(string filePathWithoutExtension)
        {
            var ret = new List<ContainAssetsModel>();
            var list = containAssetTableOperation.Select("SELECT * FROM ContainAssetsModel WHERE filePath ='{0}'".Fmt(EscapeQuote(filePathWithoutExtension, "'")));

            if (list != null && !list.Empty())
            {
                for (int i = 0; i < list.Count; i++)
                {
                    ret.Add(list[i]);
                }
                assetBundlePathCache[filePathWithoutExtension] = ret;
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("Path {0} is none in ContainAssetsModel.", filePathWithoutExtension);
                return new List<ContainAssetsModel>();
            }

            return ret;
        }

        /// <summary>
        /// Cache first, then a query taking the first match; a missing bundle is logged and
        /// returned as None without being cached.
        /// </summary>
        Option<AssetBundleModel> GetAssetBundleModel(string bundlePath)
        {
            if (!assetBundleModelCache.TryGetValue(bundlePath, out AssetBundleModel model))
            {
                var list = AssetBundleTableOperation.Select("SELECT * FROM AssetBundleModel WHERE bundlePath = '{0}'".Fmt(EscapeQuote(bundlePath, "'")));

                if (list != null && !list.Empty())
                {
                    model = list[0];
                    assetBundleModelCache[bundlePath] = model;
                }
                else
                {
                    UnityEngine.Debug.LogWarningFormat("Path {0} is none in AssetBundleModel.", bundlePath);
                    return new None<AssetBundleModel>();
                }
            }

            return new Some<AssetBundleModel>(model);
        }

        /// <summary>
        /// Loads containment rows for request paths not yet cached and returns the bundle paths
        /// those rows name. Each request gets an empty list before the query, so a path with no
        /// rows stays cached as empty and later gives None from GetDownloadModel instead of another
        /// query.
        /// </summary>
        HashSet<string> CacheContainAssetModels(IEnumerable<string> requests)
        {
            var newContainAssetPaths = new HashSet<string>();

            var requestContainAssetsModels = requests
                .Where((path) => { return !assetBundlePathCache.ContainsKey(path); })
                .ToList();

            // GetSearchSql needs a non-empty list, so return before querying when every path is
            // already cached.
            if (!requestContainAssetsModels.Any())
            {
                return newContainAssetPaths;
            }

            foreach (var request in requestContainAssetsModels)
            {
                assetBundlePathCache.Add(request, new List<ContainAssetsModel>());
            }

            string sql = GetSearchSql("ContainAssetsModel", "filePath", requestContainAssetsModels);

            var containList = ContainAssetTableOperation.Select(sql);

            foreach (var containAssetModel in containList)
            {
                if (assetBundlePathCache.TryGetValue(containAssetModel.filePath, out List<ContainAssetsModel> containModels))
                {
                    containModels.Add(containAssetModel);
                }
                else
                {
                    assetBundlePathCache.Add(containAssetModel.filePath, new List<ContainAssetsModel>()
                    {
                        containAssetModel
                    });
                }

                var containAssetModelBundlePath = containAssetModel.bundlePath;
                if (!newContainAssetPaths.Contains(containAssetModelBundlePath))
                {
                    newContainAssetPaths.Add(containAssetModelBundlePath);
                }
            }

            return newContainAssetPaths;
        }

        /// <summary>
        /// Loads dependence rows for uncached bundles, then recurses on the dependences found,
        /// returning every bundle reached below the requests. Each path enters the cache before its
        /// query, so cycles end: a revisited path is filtered out and recursion stops on an empty
        /// set. Example: A needs B and B needs C; {A} yields {B} plus the call on {B}, which yields
        /// {C}, so the result is {B, C}.
        /// </summary>
        HashSet<string> CacheAssetDependenceModels(IEnumerable<string> requests)
        {
            var newDependences = new HashSet<string>();

            var requestDependenceModels = requests
                .Where((bundlePath) => { return !assetDependenceModelCache.ContainsKey(bundlePath); })
                .ToList();

            if (!requestDependenceModels.Any())
            {
                return newDependences;
            }

            foreach (var request in requestDependenceModels)
            {
                assetDependenceModelCache.Add(request, new List<AssetDependenceModel>());
            }

            string sql = GetSearchSql("AssetDependenceModel", "bundlePath", requestDependenceModels);

            var dependenceList = AssetDependenceTableOperation.Select(sql);

            foreach (var dependenceModel in dependenceList)
            {
                var dependeceBundlePath = dependenceModel.bundlePath;
                assetDependenceModelCache[dependeceBundlePath].Add(dependenceModel);

                var dependence = dependenceModel.assetDependence;
                if (!newDependences.Contains(dependence))
                {
                    newDependences.Add(dependence);
                }
            }

            // Only dependences not yet in the cache are descended into, so bundles whose rows an
            // earlier batch loaded appear here but are not walked again.
            var dependedDependeces = CacheAssetDependenceModels(newDependences);

            foreach (var dependedDependence in dependedDependeces)
            {
                if (!newDependences.Contains(dependedDependence))
                {
                    newDependences.Add(dependedDependence);
                }
            }

            return newDependences;
        }

        /// <summary>
        /// Lowers and queues the path, then waits a frame; the first waiting coroutine to resume
        /// resolves the whole queue, so the others find their entry already cached. If a batch
        /// stores nothing for the path, as after a logged SQLite error, the loop queues it again
        /// and retries on the next frame.
        /// </summary>
        public override IEnumerator AddDownloadRequest(string path, Action onFailedLoad)
        {
            var loweredPath = path.ToLower();
            while (!downloadModelCache.ContainsKey(loweredPath))
            {
                if (!downloadModelRequests.Contains(loweredPath))
                {
                    downloadModelRequests.Add(loweredPath);
                }

                yield return null;

                // 呼び出し元を一巡するまで実行しないように.
                // バッチ処理状態になり、効率が良くなる.
                if (!downloadModelCache.ContainsKey(loweredPath))
                {
                    CacheAssetBundleInfos(downloadModelRequests);
                    downloadModelRequests.Clear();
                }
                UnityEngine.Debug.LogFormat("#AssetBundle# load asset bundle data from sqlite: {0}", loweredPath);
            }
            // An entry now exists; a Some ends the coroutine without any call, and only None calls
            // onFailedLoad.
            var assetInfoOption = downloadModelCache[loweredPath];

            if (assetInfoOption.IsEmpty)
            {
                UnityEngine.Debug.LogWarningFormat("bundle {0} is None", loweredPath);
                onFailedLoad.SafeCall();
                yield break;
            }
        }

        public override void CacheAssetBundleModels(IEnumerable<string> requests)
        {
            var needRequestPaths = requests
                .Where((path) => { return !assetBundleModelCache.ContainsKey(path); })
                .ToList();

            if (!needRequestPaths.Any())
            {
                return;
            }

            var sql = GetSearchSql("AssetBundleModel", "bundlePath", needRequestPaths);

            var list = AssetBundleTableOperation.Select(sql);
            CacheAssetBundleModels(list);
        }

        public override void CacheAssetBundleModels(List<AssetBundleModel> models)
        {
            models.ForEach((model) =>
            {
                CacheAssetBundleModel(model);
            });
        }

        /// <summary>
        /// Keeps the first row cached for a bundlePath; later rows with the same key are ignored.
        /// </summary>
        void CacheAssetBundleModel(AssetBundleModel model)
        {
            var key = model.bundlePath;
            if (!assetBundleModelCache.ContainsKey(key))
            {
                assetBundleModelCache.Add(key, model);
            }
        }

        void CacheDownloadModels(IEnumerable<string> requests)
        {
            foreach (var request in requests)
            {
                CacheDownloadModel(request);
            }
        }

        /// <summary>
        /// Add throws on a duplicate key; paths reach here only if they had no entry when the batch
        /// filter ran.
        /// </summary>
        void CacheDownloadModel(string filePath)
        {
            var option = GetDownloadModel(filePath);

            downloadModelCache.Add(filePath, option);
        }

        /// <summary>
        /// Builds the model from the caches alone, never querying the database, so a batch must
        /// have filled them first; otherwise the None returned here is not stored.
        /// </summary>
        public override Option<DownloadModel> GetDownloadModel(string path)
        {
            var lowerPath = path.ToLower();

            if (downloadModelCache.TryGetValue(lowerPath, out Option<DownloadModel> downloadModelOption))
            {
                return downloadModelOption;
            }

            if (!assetBundlePathCache.TryGetValue(lowerPath, out List<ContainAssetsModel> containAssetsList))
            {
                return new None<DownloadModel>();
            }

            // An asset listed in no bundle or in several has no single bundle to load, so both
            // cases give None.
            if (containAssetsList.Count != 1)
            {
                return new None<DownloadModel>();
            }

            var containAsset = containAssetsList[0];

            var bundlePath = containAsset.bundlePath;

            if (!assetBundleModelCache.TryGetValue(bundlePath, out AssetBundleModel bundleModel))
            {
                return new None<DownloadModel>();
            }

            var dependenceDictionary = new Dictionary<string, AssetBundleModel>();
            // A true result means some dependence or bundle rows were missing from the cache, and
            // the whole request fails.
            bool isFailedLoadPath = EnumerateDependenceRecursive(bundlePath, dependenceDictionary);

            if (isFailedLoadPath)
            {
                return new None<DownloadModel>();
            }
            var dependences = dependenceDictionary.Select(pair => pair.Value).ToList();

            // Paths already under assets/ (compared case-insensitively) keep their filePath;
            // others get the _Resources prefix, e.g. ui/icon becomes
            // assets/assetbundles/_resources/ui/icon followed by the extension, since the whole
            // result is lowered next.
            var assetPath = containAsset.filePath.ToLower().StartsWith("Assets/".ToLower()) ?
                    containAsset.filePath + containAsset.@extension : "Assets/AssetBundles/_Resources/" + containAsset.filePath + containAsset.@extension;
            assetPath = assetPath.ToLower();
            var downloadModel = new DownloadModel(bundleModel, assetPath, dependences);

            return new Some<DownloadModel>(downloadModel);
        }

        /// <summary>
        /// Returns true on failure. Depth-first walk that adds each dependence to the dictionary
        /// before descending into it, so a bundle reached twice or through a cycle is visited once;
        /// every bundle on the way needs a cached dependence list, even an empty one.
        /// </summary>
        bool EnumerateDependenceRecursive(string bundlePath, Dictionary<string, AssetBundleModel> dependenceDictionary)
        {
            if (!assetDependenceModelCache.TryGetValue(bundlePath, out List<AssetDependenceModel> dependenceList))
            {
                return true;
            }

            foreach (var dependenceModel in dependenceList)
            {
                var dependenceBundlePath = dependenceModel.assetDependence;
                if (dependenceDictionary.ContainsKey(dependenceBundlePath))
                {
                    continue;
                }
                if (!assetBundleModelCache.TryGetValue(dependenceBundlePath, out AssetBundleModel dependenceModel2))
                {
                    return true;
                }

                dependenceDictionary.Add(dependenceBundlePath, dependenceModel2);
                if (EnumerateDependenceRecursive(dependenceBundlePath, dependenceDictionary))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds SELECT * FROM table WHERE column IN ("a","b") with each item double-quoted and
        /// embedded double quotes doubled; Remove drops the trailing comma, and callers pass only
        /// non-empty lists.
        /// </summary>
        string GetSearchSql(string table, string column, List<string> items)
        {
            var sb = new StringBuilder("SELECT * FROM ");

            sb.Append(table);
            sb.Append(" WHERE ");
            sb.Append(column);
            sb.Append(" IN (");
            foreach (var path in items)
            {
                sb.Append("\"");
                sb.Append(EscapeQuote(path, "\""));
                sb.Append("\",");
            }
            sb.Remove(sb.Length - 1, 1);
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// Each step needs the caches the one before filled: containment rows name the bundles,
        /// those bundles seed the dependence closure, and only then can every bundle row and each
        /// DownloadModel be built.
        /// </summary>
        void CacheAssetBundleInfos(HashSet<string> downloadModelRequests)
        {
            // This Where is lazy and is evaluated again each time needRequestPaths is enumerated:
            // by Any, by the containment step and by CacheDownloadModels.
            var needRequestPaths = downloadModelRequests
                .Where((path) => { return !downloadModelCache.ContainsKey(path); });

            if (!needRequestPaths.Any())
            {
                return;
            }

            try
            {
                var containAssetPaths = CacheContainAssetModels(needRequestPaths);
                var dependenceAssetPaths = CacheAssetDependenceModels(containAssetPaths);
                var assetBundlePaths = containAssetPaths.Union(dependenceAssetPaths);

                CacheAssetBundleModels(assetBundlePaths);

                CacheDownloadModels(needRequestPaths);
            }
            catch (Microsoft.Data.Sqlite.SqliteException ex)
            {
                // The error is only logged; AddDownloadRequest queues again any path left without
                // an entry.
                UnityEngine.Debug.LogWarningFormat("{0}", ex.Message);
            }
        }

        public override bool IsNeedDownload(DownloadTiming timing, Func<AssetBundleModel, bool> hasLatestVersion)
        {
            var necessaryAssets = GetNecessaryAssets(timing, hasLatestVersion);
            return necessaryAssets.Count > 0;
        }

        /// <summary>
        /// The All timing selects every bundle; other timings join with that timing's table on bundlePath.
        /// Returns only the bundles hasLatestVersion rejects.
        /// </summary>
        public override List<AssetBundleModel> GetNecessaryAssets(DownloadTiming timinig, Func<AssetBundleModel, bool> hasLatestVersion)
        {
            string sql = null;

            if (timinig == DownloadTiming.All)
            {
                sql = "SELECT * FROM {0}".Fmt("AssetBundleModel");
            }
            else
            {
                sql = "SELECT {0}.* FROM {1}, {0} WHERE {1}.{2} = {0}.{2}"
                    .Fmt("AssetBundleModel",
                         timinig.GetAssetBundleTableName(),
                         "bundlePath");
            }

            var models = AssetBundleTableOperation.Select(sql);

            // Every row read is cached, keeping any entry already present.
            models.ForEach((model) =>
            {
                CacheAssetBundleModel(model);
            });

            var needs = models.Where((model) => { return !hasLatestVersion(model); }).ToList();
            return needs;
        }
    }
}
