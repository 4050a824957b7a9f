/*
 * Reads raw data records from a separate SQLite file, opened lazily, and caches them by
 * rawDataPath. Single lookups check the cache before querying, while whole-table and timing-based
 * reads store every row they return, overwriting earlier entries. CloseDB closes the file and
 * clears the cache, so later reads reopen it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elrezo;
using Elrezo.FileIO;
using Elrezo.Sqlite;
using AssetFileLoaders.Models;

namespace AssetFileLoaders
{
    public class DBRawDataList
    {
        DB dbForRawDatas = null;

        /// <summary>
        /// Keyed by the exact rawDataPath with no case change, unlike the lowered keys in the
        /// bundle list.
        /// </summary>
        Dictionary<string, RawDataModel> rawDataCache = new Dictionary<string, RawDataModel>();

        bool cachedAll = false;

        public DBRawDataList()
        {

        }

        static string RawDataSqlitePath
        {
            get
            {
                return Dir.ResourceDir.GetAbsolutePath("RawData.sqlite");
            }
        }

        public DB Database
        {
            get
            {
                if (dbForRawDatas != null)
                {
                    return dbForRawDatas;
                }

                dbForRawDatas = new DB(RawDataSqlitePath);
                return dbForRawDatas;
            }
        }

        public List<RawDataModel> GetAllRawDataModels()
        {
            List<RawDataModel> models = null;

            // Cached values are returned only when cachedAll is set; otherwise the whole table is
            // read again.
            if (cachedAll)
            {
                models = rawDataCache.Values.ToList();
                return models;
            }

            var operation = Database.GetOperation<RawDataModel>();
            models = operation.GetAll();

            // A later row with the same rawDataPath overwrites an earlier one in the cache, but
            // the returned list keeps every row.
            for (int i = 0; i < models.Count; i++)
            {
                var model = models[i];
                rawDataCache[model.rawDataPath] = model;
            }

            return models;
        }

        /// <summary>
        /// The All timing reads the whole table; other timings join with that timing's table on
        /// rawDataPath. Every row read is cached, and only rows that fail hasLatestVersion are
        /// returned.
        /// </summary>
        public List<RawDataModel> GetNecessaryAssets(DownloadTiming timing, Func<RawDataModel, bool> hasLatestVersion)
        {
            string sql = null;

            if (timing == DownloadTiming.All)
            {
                sql = "SELECT * FROM {0}".Fmt("RawDataModel");
            }
            else
            {
                sql = "SELECT {0}.* FROM {1}, {0} WHERE {1}.{2} = {0}.{2}"
                    .Fmt("RawDataModel",
                         timing.GetRawDataTableName(),
                         "rawDataPath");
            }

            var operation = Database.GetOperation<RawDataModel>();

            List<RawDataModel> models = operation.Select(sql);

            models.ForEach((model) =>
            {
                rawDataCache[model.rawDataPath] = model;
            });

            var needs = models.Where((model) => { return !hasLatestVersion(model); }).ToList();
            return needs;
        }

        /// <summary>
        /// Looks up the exact path in the cache, then queries with single quotes doubled, e.g. it's
        /// becomes it''s, caching and returning the first match. A missing row gives None and is
        /// not cached, so each later call queries again.
        /// </summary>
        public Option<RawDataModel> GetRawDataModel(string path)
        {
            RawDataModel rawDataModel = null;

            if (rawDataCache.TryGetValue(path, out rawDataModel))
            {
                return Option.Some(rawDataModel);
            }

            var operation = Database.GetOperation<RawDataModel>();

            var models = operation.Select("SELECT * FROM {0} WHERE {1} = '{2}'".Fmt("RawDataModel", "rawDataPath", path.Replace("'", "''")));
            if (!models.IsNullOrEmpty())
            {
                rawDataModel = models[0];
                // Add cannot meet an existing key here, since TryGetValue just missed.
                rawDataCache.Add(path, rawDataModel);

                return Option.Some(rawDataModel);
            }

            return Option.None<RawDataModel>();
        }

        /// <summary>
        /// Runs the full query of GetNecessaryAssets, so it also fills the cache.
        /// </summary>
        public bool IsNeedDownload(DownloadTiming timing, Func<RawDataModel, bool> hasLatestVersion)
        {
            var necessaryAssets = GetNecessaryAssets(timing, hasLatestVersion);

            return necessaryAssets.Count > 0;
        }

        /// <summary>
        /// Does nothing if the database was never opened; otherwise the cache is cleared too, so
        /// old rows are not served after reopening.
        /// </summary>
        public void CloseDB()
        {
            if (dbForRawDatas == null)
            {
                return;
            }

            dbForRawDatas.Close();
            dbForRawDatas = null;
            cachedAll = false;
            rawDataCache.Clear();
        }
    }
}
