/*
 * Loads assets through Resources.LoadAsync instead of asset bundles. For that reason every
 * download-related override is empty, and every completion, readiness and downloaded check returns
 * true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetFileLoaders
{
  using Models;

  public class AssetBundleLoaderFromResource : AbstractAssetBundleLoader
  {
    public AssetBundleLoaderFromResource() { }

    protected override void RequestMainBundleWithDependence(DownloadModel downloadModel)
    {
    }

    protected override bool IsDownloadCompleted(DownloadModel downloadModel)
    {
      return true;
    }


    /// <summary>
    /// Only FilePath is used, as the Resources path, and the bundle part of the model is ignored.
    /// An asset that is missing, or is not a T, logs a message and calls onFailed instead of
    /// onLoad.
    /// </summary>
    protected override IEnumerator LoadAssetAsync<T>(DownloadModel downloadModel, Action<T> onLoad, Action onFailed)
    {
      var filePath = downloadModel.FilePath;

      ResourceRequest request = Resources.LoadAsync(filePath);
      while (!request.isDone)
      {
        yield return null;
      }

      T obj = request.asset as T;
      if (obj == null)
      {
        Debug.Log("onfailed");
        if (onFailed != null) onFailed();
        yield break;
      }

      onLoad(obj);
      yield break;
    }

    public override void ForceReleaseAllCache()
    {
      base.ForceReleaseAllCache();
    }

    public override void CleanCache()
    {
    }

    public override bool IsReady()
    {
      return true;
    }

    public override void AddDownloadRequest(AssetBundleModel model)
    {
    }

    public override bool IsDownloaded(AssetBundleModel model)
    {
      return true;
    }

    public override void RemoveDownloadRequest(AssetBundleModel model)
    {
    }
  }
}
