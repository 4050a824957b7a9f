/*
 * Maps the resource names "bundle", "resource" and "rawdata" to SQLite file names, local paths and
 * download URLs. It decides whether a local file is current by comparing its MD5 with the server
 * hash, which is the URL's file name without extension. HasLatestResource hashes the file on every
 * call. HasAllResources instead reads LocalResourceHashCache, which is filled on first access and
 * refreshed only through UpdateLocalResourceHashCache. Callers must pass resource names to some
 * methods and file names to others; GetResourcereFileName converts between them.
 */
using Belretec.Common.Storage;
using Belretec.Common.Utils;
using Belretec.Network.API.Models;
using System.IO;
using System.Security.Cryptography;
using Elrezo.Extensions;

namespace Belretec.Common.Resource
{

    public static class ResourceVersionUtility
    {
        private static Elrezo.FileIO.Dir ResourceDir { get { return Elrezo.FileIO.Dir.ResourceDir; } }

        /// <summary>
        /// Keyed by resource name (e.g. "bundle"), not file name, and kept for the life of the
        /// process.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> LocalResourceHashCache = new System.Collections.Generic.Dictionary<string, string>();

        public static string GetResourcePath(string resourceFileName)
        {
            return ResourceDir.GetAbsolutePath(resourceFileName);
        }

        /// <summary>
        /// A null list counts as up to date. Otherwise it returns true at the first entry whose
        /// file is missing or whose hash differs.
        /// </summary>
        public static bool IsNeedUpdateResource(Network.API.Models.Responses.VersionAllResponseInfo allVersion)
        {
            if (allVersion == null)
            {
                return false;
            }

            foreach (var versionInfo in allVersion.resourceVersions)
            {
                var resourceFileName = GetResourcereFileName(versionInfo);
                if (!HasResourceVersion(resourceFileName, versionInfo.version))
                {
                    return true;
                }
            }

            return false;
        }

        public static string GetResourcereFileName(ResourceVersionInfo info)
        {
            return GetResourcereFileName(info.resourceName);
        }

        /// <summary>
        /// An unknown name is logged and becomes an empty file name, which then resolves to a path
        /// that normally does not exist as a file.
        /// </summary>
        public static string GetResourcereFileName(string resourceName)
        {
            switch (resourceName)
            {
                case "bundle":
                    return "Bundle.sqlite";
                case "resource":
                    return "Resource.sqlite";
                case "rawdata":
                    return "RawData.sqlite";
                default:
                    Debug.LogWarning("unexpected resource name " + resourceName);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Expects file names such as "Resource.sqlite" despite the parameter name. For an unknown
        /// name the version string itself is returned as the URL, so the derived server hash
        /// becomes that version without extension.
        /// </summary>
        public static string GetResourceURL(string resourceName, string version)
        {
            switch (resourceName)
            {
                case "Resource.sqlite":
                    return URLMaker.GetResourceSqlite(version);
                case "Bundle.sqlite":
                    return URLMaker.GetBundleSqlite(version);
                case "RawData.sqlite":
                    return URLMaker.GetRawDataSqlite(version);
                default:
                    Debug.LogWarning("unexpected resource name {0}".Fmt(resourceName));
                    return version;
            }
        }

        public static bool HasResourceVersion(string resourceFileName, string version)
        {
            var resoucePath = GetResourcePath(resourceFileName);
            var url = GetResourceURL(resourceFileName, version);
            return HasLatestResource(resourceFileName, url);
        }

        /// <summary>
        /// A missing file returns false before any hashing. For a URL ending in "abc123.sqlite" the
        /// server hash is "abc123", and the file's lowercase hex MD5 must match it exactly.
        /// </summary>
        public static bool HasLatestResource(string resourceFileName, string url)
        {
            if (!File.Exists(GetResourcePath(resourceFileName)))
            {
                Debug.LogWarning("not found resource " + resourceFileName);
                return false;
            }

            var latestResourceHash = GetServerResourceHash(resourceFileName, url);
            var localResourceHash = GetLocalResourceHash(resourceFileName);

            Debug.Log("latest resource hash:{0} / local resource hash:{1}".Fmt(latestResourceHash, localResourceHash));

            return localResourceHash.CompareTo(latestResourceHash) == 0;
        }

        /// <summary>
        /// Reads the hash cache without forcing, so only the first call per name hashes the file.
        /// Hashes computed before a later download stay in use until UpdateLocalResourceHashCache
        /// runs.
        /// </summary>
        public static bool HasAllResources(string serverBundleHash, string serverResourceHash, string serverRawDataHash)
        {
            var localBundleHash = GetLocalResourceHashCache("bundle", false);
            var localResourceHash = GetLocalResourceHashCache("resource", false);
            var localRawDataHash = GetLocalResourceHashCache("rawdata", false);

            Debug.Log("latest resource hash:{0} / local resource hash:{1}".Fmt(serverBundleHash, localBundleHash));
            Debug.Log("latest resource hash:{0} / local resource hash:{1}".Fmt(serverResourceHash, localResourceHash));
            Debug.Log("latest resource hash:{0} / local resource hash:{1}".Fmt(serverRawDataHash, localRawDataHash));

            return localBundleHash.CompareTo(serverBundleHash) == 0
                && localResourceHash.CompareTo(serverResourceHash) == 0
                && localRawDataHash.CompareTo(serverRawDataHash) == 0;
        }

        public static void UpdateLocalResourceHashCache(string resourceName){
            GetLocalResourceHashCache(resourceName, true);
        }

        /// <summary>
        /// An absent key is always computed, whatever isForce says. A present key is recomputed
        /// only when isForce is true. A missing file is cached as an empty string.
        /// </summary>
        public static string GetLocalResourceHashCache(string resourceName, bool isForce = false){
            var local = LocalResourceHashCache.GetValueOpt(resourceName);
            if (local.IsDefined)
            {
                if (isForce)
                {
                    LocalResourceHashCache[resourceName] = GetLocalResourceHash(GetResourcereFileName(resourceName));
                }
            }
            else
            {
                LocalResourceHashCache.Add(resourceName, GetLocalResourceHash(GetResourcereFileName(resourceName)));
            }
            return LocalResourceHashCache[resourceName];
        }

        private static string GetServerResourceHash(string resourceName, string url)
        {
            // Uses only the URL; the first parameter does not affect the result.
            return System.IO.Path.GetFileNameWithoutExtension(url);
        }

        private static string GetLocalResourceHash(string resourceFileName)
        {
            var resourcePath = GetResourcePath(resourceFileName);
            if (File.Exists(resourcePath))
            {
                FileStream file = new FileStream(GetResourcePath(resourceFileName), FileMode.Open, FileAccess.Read);
                MD5 md5 = new MD5CryptoServiceProvider();
                var md5Bytes = md5.ComputeHash(file);
                file.Close();

                // BitConverter gives "AB-01-..." for the bytes 0xAB, 0x01. Lowercasing and
                // removing dashes gives "ab01...", so a full MD5 becomes 32 hex characters.
                return System.BitConverter.ToString(md5Bytes).ToLower().Replace("-", string.Empty);
            }

            return string.Empty;
        }
    }
}
