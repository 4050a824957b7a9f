/*
 * Two public methods: one clears the downloaded asset bundle cache through AssetDownloadManager,
 * the other unloads downloaded cue sheets through SoundManager, and each logs a tag.
 */
using Belretec.Common;
using Belretec.Common.Sounds.CriWare;
using UnityEngine;

namespace AssetFileLoaders
{
  public class CacheClearTester : MonoBehaviour
  {
    public void ClearAssetBundle()
    {
      AssetDownloadManager.Instance.CleanCache();
      Debug.Log("#CACHE_DEBUG# clear asset bundle");
    }

    public void ClearRawData()
    {
      SoundManager.Instance.UnloadAllDownloadedCueSheet();
      Debug.Log("#CACHE_DEBUG# clear raw data");
    }
  }
}
