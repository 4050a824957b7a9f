using Belretec.Network;
using UnityEngine;

namespace Belretec.Common.Utils
{
    /// <summary>
    /// Addresses of the downloaded files on the resource server. A file's version or hash is its
    /// last path segment, so a new version is a new address.
    /// </summary>
    public static class URLMaker
    {
        public static string GetResourceSqlite(string version)
        {
            return NetworkConfig.AssetBundleUrl + "/Resource/" + version + ".sqlite";
        }

        public static string GetBundleSqlite(string version)
        {
            return NetworkConfig.AssetBundleUrl + "/Bundle/" + version + ".sqlite";
        }

        public static string GetRawDataSqlite(string version)
        {
            return NetworkConfig.AssetBundleUrl + "/RawData/" + version + ".sqlite";
        }

        public static string GetResourceURL(string bundlePath, Hash128 hash)
        {
            return NetworkConfig.AssetBundleUrl + "/AssetBundles/" + bundlePath + "/" + hash;
        }

        public static string GetRawDataURL(string rawDataPath, string md5)
        {
            return NetworkConfig.AssetBundleUrl + "/RawData/" + rawDataPath + "/" + md5;
        }
    }
}
