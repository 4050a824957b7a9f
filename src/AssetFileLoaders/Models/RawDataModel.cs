/*
 * Database row for one raw-data file, with its path as primary key and the md5 string that
 * RawDataLoader compares with the hash recorded after download.
 */
namespace AssetFileLoaders.Models
{
  using Elrezo;

  public class RawDataModel
  {

    [Key(IsPrimary = true, AutoIncrement = false)]
    public string rawDataPath;
    public string md5;

    public RawDataModel() { }

    public RawDataModel(string rawDataPath, string md5)
    {
      this.rawDataPath = rawDataPath;
      this.md5 = md5;
    }

    public override string ToString()
    {
      return "RawDataModel({0}, {1})".Fmt(rawDataPath, md5);
    }

    public string ToVerboseString()
    {
      return "RawDataModel(rawDataPath : {0}, md5 : {1})".Fmt(rawDataPath, md5);
    }
  }
}
