/*
 * A ScriptableObject asset holding whether assets come from Resources or asset bundles, whether
 * bundles come from the web or StreamingAssets, and how bundles are saved, with UseOwnManagement
 * as the default.
 */
using UnityEngine;

namespace AssetFileLoaders
{
  public class FileDownloadSettings : ScriptableObject
  {
    public LoadType loadType;
    public AssetDownloadType assetDownloadType;
    public AssetBundleSaveType assetBundleSaveType = AssetBundleSaveType.UseOwnManagement;

    public enum LoadType
    {
      Resources,
      AssetBundle,
    }

    public enum AssetDownloadType
    {
      FromWeb,
      FromStreamingAssets,
    }

    public enum AssetBundleSaveType
    {
      UseUnityCache,
      UseOwnManagement,
    }
  }
}
