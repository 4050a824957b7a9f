/*
 * Holds the preload group's list of raw-data paths, with the path as primary key and no other
 * columns. Its class name, and that of TutorialRawDataModel below it in the global namespace,
 * match the names returned by GetRawDataTableName.
 */
namespace AssetFileLoaders.Models
{
  using Elrezo;

  public class PreloadRawDataModel
  {

    [Key(IsPrimary = true, AutoIncrement = false)]
    public string rawDataPath;

    public PreloadRawDataModel() { }

    public PreloadRawDataModel(string rawDataPath)
    {
      this.rawDataPath = rawDataPath;
    }

    public override string ToString()
    {
      return "PreloadRawDataModel(" + rawDataPath + ") ";
    }

    public string ToVerboseString()
    {
      return "PreloadAssetBundleModel( rawDataPath : " + rawDataPath + ") ";
    }
  }
}

/// <summary>
/// Same shape as the preload raw-data row, but for the tutorial group.
/// </summary>
public class TutorialRawDataModel
{

  [Elrezo.Key(IsPrimary = true, AutoIncrement = false)]
  public string rawDataPath;

  public TutorialRawDataModel() { }

  public TutorialRawDataModel(string rawDataPath)
  {
    this.rawDataPath = rawDataPath;
  }

  public override string ToString()
  {
    return "TutorialRawDataModel(" + rawDataPath + ") ";
  }

  public string ToVerboseString()
  {
    return "TutorialRawDataModel( rawDataPath : " + rawDataPath + ") ";
  }
}
