/*
 * Database row mapping an asset's file path, which is the primary key, to its extension and to the
 * path of the bundle that holds it.
 */
namespace AssetFileLoaders.Models
{
  using Elrezo;

  public class ContainAssetsModel
  {

    [Key(IsPrimary = true, AutoIncrement = false)]
    public string filePath;

    public string extension;

    public string bundlePath;

    public ContainAssetsModel() { }

    public ContainAssetsModel(string filePath, string extension, string bundlePath)
    {
      // The bundlePath stored here is what links the asset to an AssetBundleModel row.
      this.filePath = filePath;
      this.extension = extension;
      this.bundlePath = bundlePath;
    }

    public override string ToString()
    {
      return "ContainAssetsModel(" + filePath + ", " + extension + ", " + bundlePath + ") ";
    }

    public string ToVerboseString()
    {
      return "ContainAssetsModel( " + "filePath : " + filePath + ", extension :" + extension + ", bundleHash : " + bundlePath + ") ";
    }
  }
}
