/*
 * Groups one load request: the main bundle, the asset path inside it, and the bundles it depends
 * on.
 */
using System.Collections.Generic;

namespace AssetFileLoaders.Models
{
  public class DownloadModel
  {
    /// <summary>
    /// Read through MainBundle, so it throws if the main bundle is null.
    /// </summary>
    public string BundlePath { get { return MainBundle.bundlePath; } }

    public AssetBundleModel MainBundle { get; private set; }

    public string FilePath { get; private set; }

    public List<AssetBundleModel> dependences { get; private set; }

    public DownloadModel(AssetBundleModel mainBundle, string assetName, List<AssetBundleModel> dependences)
    {
      Init(mainBundle, assetName, dependences);
    }

    void Init(AssetBundleModel mainBundle, string filePath, List<AssetBundleModel> dependences)
    {
      this.MainBundle = mainBundle;
      this.FilePath = filePath;
      this.dependences = dependences;
    }

    /// <summary>
    /// Yields the main bundle first, then each dependency in list order. A null dependences list
    /// throws once enumeration gets past the main bundle.
    /// </summary>
    public IEnumerable<AssetBundleModel> ForeachAssets()
    {
      yield return MainBundle;
      foreach (var dep in dependences)
      {
        yield return dep;
      }
    }
  }
}
