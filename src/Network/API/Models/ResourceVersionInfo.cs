/*
 * Describes one resource's version with three fields: its name, a version string and a lastUpdated
 * time. It is a plain record set through either constructor, and the full constructor stores its
 * arguments exactly as given. The version is kept as an opaque string and nothing here parses it.
 * ToString prints lastUpdated with DateTime's default culture formatting.
 */
using System;


namespace Belretec.Network.API.Models
{
    [InfoType("ResourceVersionInfo")]
    public class ResourceVersionInfo : InfoBase
    {
        /// <summary>
        /// リソースの名前.
        /// XMLだったら「XMLData」など.
        /// 必ず非NULLを返します.
        /// </summary>
        public string   resourceName;

        /// <summary>
        /// リソースのバージョン.
        /// 基本的に「yyyyMMdd-HHmmss.ffffffzzz」形式の日付が1つ返ってきます.
        /// 必ず非NULLを返します.
        /// </summary>
        public string   version;

        /// <summary>
        /// バージョンがリソースをアップデートした日.
        /// 基本的にMySQL上の「last_updated」列を返します.
        /// 必ず非NULLを返します.
        /// </summary>
        public DateTime lastUpdated;

        public ResourceVersionInfo()
        {
        }

        public ResourceVersionInfo(string   resourceName,
                                   string   version,
                                   DateTime lastUpdated)
        {
            this.resourceName = resourceName;
            this.version = version;
            this.lastUpdated = lastUpdated;
        }

        public override string ToString()
        {
            return "ResourceVersionInfo ( " +
                       "resourceName: " + this.resourceName + ", " +
                       "version: " + this.version + ", " +
                       "lastUpdated: " + this.lastUpdated + ")";
        }
    }
}
