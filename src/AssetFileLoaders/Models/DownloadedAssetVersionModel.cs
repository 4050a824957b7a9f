/*
 * Database row holding the hash of the asset bundle currently downloaded for each bundle path,
 * which is the primary key. CurrentVersionList reads and writes these rows.
 */
namespace AssetFileLoaders.Models
{
  using Elrezo;

  public class DownloadedAssetVersionModel
  {
    [Key(IsPrimary = true, AutoIncrement = false)]
    public string bundlePath;
    public string bundleHash;

    public DownloadedAssetVersionModel() { }
    public DownloadedAssetVersionModel(string bundlePath, string bundleHash)
    {
      this.bundlePath = bundlePath;
      this.bundleHash = bundleHash;
    }

    public override string ToString()
    {
      return "DownloadedAssetVersionModel({0}, {1})".Fmt(bundlePath, bundleHash);
    }

    public string ToVerboseString()
    {
      return "DownloadedAssetVersionModel( bundlePath : {0}, bundleHash : {1})".Fmt(bundlePath, bundleHash);
    }
  }
}
