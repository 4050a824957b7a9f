/*
 * Holds the preload group's list of bundle paths, with the path as primary key and no other
 * columns. Its class name, and that of TutorialAssetBundleModel declared below it outside any
 * namespace, match the table names returned by GetAssetBundleTableName.
 */
namespace AssetFileLoaders.Models
{
  using Elrezo;

  public class PreloadAssetBundleModel
  {

    [Key(IsPrimary = true, AutoIncrement = false)]
    public string bundlePath;

    public PreloadAssetBundleModel() { }

    public PreloadAssetBundleModel(string bundlePath)
    {
      this.bundlePath = bundlePath;
    }

    public override string ToString()
    {
      return "PreloadAssetBundleModel(" + bundlePath + ") ";
    }

    public string ToVerboseString()
    {
      return "PreloadAssetBundleModel( bundlePath : " + bundlePath + ") ";
    }
  }
}

/// <summary>
/// Same shape as the preload row, but for the tutorial group, and declared in the global namespace.
/// </summary>
public class TutorialAssetBundleModel
{

  [Elrezo.Key(IsPrimary = true, AutoIncrement = false)]
  public string bundlePath;

  public TutorialAssetBundleModel() { }

  public TutorialAssetBundleModel(string bundlePath)
  {
    this.bundlePath = bundlePath;
  }

  public override string ToString()
  {
    return "TutorialAssetBundleModel(" + bundlePath + ") ";
  }

  public string ToVerboseString()
  {
    return "TutorialAssetBundleModel( bundlePath : " + bundlePath + ") ";
  }
}
