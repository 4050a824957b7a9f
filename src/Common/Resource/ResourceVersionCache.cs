/*
 * Caches the server's version list for the "bundle", "resource" and "rawdata" resources. After
 * each update it rebuilds a lookup keyed by resource name. Reads return None whenever IsNeedSync
 * is true, so stale data is not handed out. Set(hashes) records locally known hashes. It either
 * builds a fresh three-entry response when nothing is cached or edits the cached entries in place.
 * It then pushes the result back through Set(info).
 */
using System;
using Belretec.Card;
using Belretec.Common.Cache;
using Belretec.Common.Utils;
using Belretec.Battle;
using Belretec.Treasure;
using Belretec.Treasure.UI;
using Elrezo;
using Elrezo.Concurrent;
using System.Collections.Generic;
using Belretec.Network.API;
using Belretec.Network.API.Models;
using Belretec.Network.API.Models.Responses;
using Belretec.Network;
using Elrezo.Extensions;

namespace Belretec.Common.Resource
{
    [ExpireInOnHour]
    public class ResourceVersionCache : BaseCache<ResourceVersionCache, VersionAllResponseInfo>
    {
        /// <summary>
        /// Rebuilt from info on every AfterUpdate; the values are the same objects as in info's
        /// list, so editing one edits both.
        /// </summary>
        protected Dictionary<string, ResourceVersionInfo> dictionary = new Dictionary<string, ResourceVersionInfo>();

        /// <summary>
        /// True when no response has been stored yet or the lookup is missing.
        /// </summary>
        public override bool IsInvalid()
        {
            return (info == null || dictionary == null);
        }

        public override Future<VersionAllResponseInfo> GetAPI()
        {
            return NetworkMaster.Instance.ResourceManager.VersionAll();
        }

        protected string GetKey(ResourceVersionInfo info)
        {
            return info.resourceName;
        }

        protected List<ResourceVersionInfo> GetList(VersionAllResponseInfo data)
        {
            return data.resourceVersions;
        }


        
        /// <summary>
        /// Gives None both when a sync is pending and when the name is absent, so callers cannot
        /// tell the two apart.
        /// </summary>
        public Option<ResourceVersionInfo> GetByResourceName(string resourceName)
        {
            if (IsNeedSync())
            {
                return Option<ResourceVersionInfo>.None();
            }
            if (dictionary.ContainsKey(resourceName))
            {
                return Option<ResourceVersionInfo>.Some(dictionary[resourceName]);
            }

            return Option<ResourceVersionInfo>.None();
        }

        public Option<ResourceVersionData> GetResourceVersionData()
        {
            // 現在のキャッシュ情報を返す
            // 同期忘れを防止する。
            if(!IsNeedSync())
            {
                // Takes only the version string of each entry; the lastUpdated values are not
                // carried over.
                var bundleOpt = dictionary.GetValueOpt("bundle").Map(v => v.version);
                var resourceOpt = dictionary.GetValueOpt("resource").Map(v => v.version);
                var rawDataOpt = dictionary.GetValueOpt("rawdata").Map(v => v.version);
                // Returns None while a sync is pending or when the bundle, resource or rawdata
                // entry is absent.
                if (bundleOpt.IsDefined && resourceOpt.IsDefined && rawDataOpt.IsDefined)
                {
                    return Option<ResourceVersionData>.Some(new ResourceVersionData(bundleOpt.Get(), resourceOpt.Get(), rawDataOpt.Get()));
                }
            }
            return Option<ResourceVersionData>.None();
        }

        /// <summary>
        /// Dictionary.Add throws if the server list holds two entries with the same resourceName.
        /// </summary>
        protected override void AfterUpdate()
        {
            dictionary = new Dictionary<string, ResourceVersionInfo>();
            var list = GetList(info);
            for (int i = 0; i < list.Count; i++)
            {
                dictionary.Add(GetKey(list[i]), list[i]);
            }
        }

        public void Set(String bundleSqliteHash, String resourceSqliteHash, String rawDataSqliteHash)
        {
            // One timestamp is shared so all three entries get the same lastUpdated value.
            var nowDate = TimeUtility.GetNow();
            // データがない場合は、新しく作る
            if (IsInvalid())
            {
                var newInfo = new List<ResourceVersionInfo>
                {
                    new ResourceVersionInfo("bundle", bundleSqliteHash, nowDate),
                    new ResourceVersionInfo("resource", resourceSqliteHash, nowDate),
                    new ResourceVersionInfo("rawdata", rawDataSqliteHash, nowDate)
                };

                // Routes the new response through Set so it is stored as info and AfterUpdate
                // builds the lookup from it.
                Set(new VersionAllResponseInfo(newInfo));
            }
            else
            {
                // Foreach only acts when the entry exists, so in this branch a missing name is not
                // added. The edits change objects that info's list also holds, so info reflects
                // them.
                dictionary.GetValueOpt("bundle").Foreach(v => { v.version = bundleSqliteHash; v.lastUpdated = nowDate; });
                dictionary.GetValueOpt("resource").Foreach(v => { v.version = resourceSqliteHash; v.lastUpdated = nowDate; });
                dictionary.GetValueOpt("rawdata").Foreach(v => { v.version = rawDataSqliteHash; v.lastUpdated = nowDate; });
                Set(info); // 強制的に今保持している情報に変更を反映
            }
        }
    }

    /// <summary>
    /// Plain holder for the three version strings. GetResourceVersionData fills it in bundle,
    /// resource, rawdata order, matching the constructor parameters.
    /// </summary>
    public class ResourceVersionData
    {
        public String bundleSqliteHash;
        public String resourceSqliteHash;
        public String rawDataSqliteHash;

        public ResourceVersionData(string bundleSqliteHash, string resourceSqliteHash, string rawDataSqliteHash)
        {
            this.bundleSqliteHash = bundleSqliteHash;
            this.resourceSqliteHash = resourceSqliteHash;
            this.rawDataSqliteHash = rawDataSqliteHash;
        }
    }
}
