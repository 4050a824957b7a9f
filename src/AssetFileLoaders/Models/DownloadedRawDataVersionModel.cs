/*
 * Database row holding the hash of the raw-data file currently downloaded for each path, which is
 * the primary key. CurrentVersionList compares it with a model's md5.
 */
namespace AssetFileLoaders.Models
{
  using Elrezo;

  public class DownloadedRawDataVersionModel
  {
    [Key(IsPrimary = true, AutoIncrement = false)]
    public string rawDataPath;
    public string rawDataHash;

    public DownloadedRawDataVersionModel() { }
    public DownloadedRawDataVersionModel(string rawDataPath, string rawDataHash)
    {
      this.rawDataPath = rawDataPath;
      this.rawDataHash = rawDataHash;
    }

    public override string ToString()
    {
      return "DownloadedRawDataVersionModel({0}, {1})".Fmt(rawDataPath, rawDataHash);
    }

    public string ToVerboseString()
    {
      return "DownloadedRawDataVersionModel( rawDataPath : {0}, rawDataHash : {1})".Fmt(rawDataPath, rawDataHash);
    }
  }
}
