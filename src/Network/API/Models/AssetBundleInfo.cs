/*
 * Describes one asset bundle by id, name, path, an integer version, a string clientVersion and an
 * integer type code.
 */
using System.Text;
using Belretec.Common.Enum;

namespace Belretec.Network.API.Models
{
    [InfoType("AssetBundleInfo")]
    public class AssetBundleInfo : InfoBase
    {
        public long id;
        public string name;
        public string path;
        public int version;
        public string clientVersion;
        public int assetBundleType;

        public AssetBundleInfo()
        {
        }

        public AssetBundleInfo(long id, string name, string path, int version, string clientVersion, int assetBundleType)
        {
            this.id = id;
            this.name = name;
            this.path = path;
            // version is an int while clientVersion is a string, so the two cannot be compared
            // without first parsing clientVersion.
            this.version = version;
            this.clientVersion = clientVersion;
            this.assetBundleType = assetBundleType;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // A null name, path or clientVersion leaves a blank value in the output rather than
            // throwing.
            builder.Append("AssetBundleInfo")
                    .Append(" (")
                        .Append(" id: ").Append(id)
                        .Append(", name: ").Append(name)
                        .Append(", path: ").Append(path)
                        .Append(", version: ").Append(version)
                        .Append(", clientVersion: ").Append(clientVersion)
                        .Append(", assetBundleType: ").Append(assetBundleType)
                    .Append(")");
            return builder.ToString();
        }

    }
}
