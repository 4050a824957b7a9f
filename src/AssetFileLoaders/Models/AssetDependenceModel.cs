/*
 * Database row linking a bundle path to one dependency path. The auto-increment id is the primary
 * key and bundlePath is not, so one bundle can appear in many rows, one per dependency.
 */
namespace AssetFileLoaders.Models
{
  using Elrezo;

  public class AssetDependenceModel
  {

    [Key(IsPrimary = true, AutoIncrement = true)]
    public int id;

    [Key(IsPrimary = false, AutoIncrement = false)]
    public string bundlePath;
    public string assetDependence;

    public AssetDependenceModel() { }

    public AssetDependenceModel(string bundlePath, string assetPath)
    {
      // The assetPath argument is stored in assetDependence.
      this.bundlePath = bundlePath;
      this.assetDependence = assetPath;
    }

    public override string ToString()
    {
      return "AssetBundleModel(" + id
          + bundlePath + ", "
          + assetDependence + ")";
    }

    public string ToVerboseString()
    {
      return "AssetBundleModel( " + "id : " + id
          + "bundleHash : " + bundlePath
          + ", assetPath : " + assetDependence + ")";
    }
  }
}
