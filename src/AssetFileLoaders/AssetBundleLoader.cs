/*
 * Tracks asset bundle downloads and loads assets out of them, keeping one reference-counted
 * AssetBundleCache per bundle path in cacheDictionary. A request goes through RequestMainBundle.
 * It either adds a reference to an existing entry, or creates the entry and queues a download task
 * on the shared AssetDownloadController. That task's completion handler passes the loaded bundle
 * to SetAssetBundle. Completion checks and LoadAssetAsync read the same dictionary, so a bundle
 * must be requested and downloaded before any asset can be loaded from it. ForceReleaseAllCache
 * empties the dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetFileLoaders
{
  using Models;

  public class AssetBundleLoader : AbstractAssetBundleLoader
  {
    AssetDownloadController downloadController;

    /// <summary>
    /// Builds the download task for a bundle; it is called once for each path that gets a new cache
    /// entry.
    /// </summary>
    Func<AssetBundleModel, AbstractAssetBundleDownloadTask> taskCreater;

    /// <summary>
    /// Keyed by bundlePath and holding at most one entry per path; every request, removal,
    /// completion check and load looks the bundle up here.
    /// </summary>
    Dictionary<string, AssetBundleCache> cacheDictionary = new Dictionary<string, AssetBundleCache>();

    public int retryCount = 5;
    public float retrySec = 0.5f;

    public AssetBundleLoader(Func<AssetBundleModel, AbstractAssetBundleDownloadTask> taskCreater)
    {
      this.downloadController = AssetDownloadController.Instance;
      this.taskCreater = taskCreater;
    }

    protected override void RequestMainBundleWithDependence(DownloadModel downloadModel)
    {
      // The main bundle comes first, then each dependency, in the order ForeachAssets yields them;
      // each one gets its own entry or an extra reference.
      foreach (var assetModel in downloadModel.ForeachAssets())
      {
        RequestMainBundle(assetModel);
      }
    }

    public void RequestMainBundle(AssetBundleModel assetBundleModel)
    {
      var filePath = assetBundleModel.bundlePath;

      AssetBundleCache cache;
      // A second request for the same path only raises the reference count, and no second download
      // is queued.
      if (cacheDictionary.TryGetValue(filePath, out cache))
      {
        cache.AddRef();
      }
      else
      {
        // The callback given to the cache drops this path from the dictionary, so a later request
        // for it starts a fresh download.
        cacheDictionary.Add(filePath, new AssetBundleCache(assetBundleModel, () =>
        {
          cacheDictionary[filePath] = null;
          cacheDictionary.Remove(filePath);
        }));

        var task = taskCreater(assetBundleModel);
        task.onDownloaded += (abstTask) =>
        {
          var bundleTask = abstTask as AbstractAssetBundleDownloadTask;
          if (bundleTask == null)
          {
            Debug.LogErrorFormat("Illegal task type {0}", abstTask.DownloadingURL);
          }

          // The bundle is stored under the task's DownloadingPath. That path has to equal the
          // bundlePath key used above, or SetAssetBundle logs an error and unloads the bundle.
          var downloadingPath = bundleTask.DownloadingPath;
          var assetBundle = bundleTask.GetAssetBundle();
          if (assetBundle == null)
          {
            Debug.LogErrorFormat("Asset bundle is none. {0}", bundleTask.DownloadingPath);
          }
          SetAssetBundle(downloadingPath, assetBundle);
        };

        downloadController.AddRequest(task);
      }
    }

    protected override bool IsDownloadCompleted(DownloadModel downloadModel)
    {
      foreach (var assetModel in downloadModel.ForeachAssets())
      {
        // Returns false as soon as one bundle, main or dependency, is not yet downloaded.
        if (!IsDownloadCompleted(assetModel)) return false;
      }
      return true;
    }

    protected bool IsDownloadCompleted(AssetBundleModel assetBundleModel)
    {
      var path = assetBundleModel.bundlePath;
      AssetBundleCache cache;
      if (cacheDictionary.TryGetValue(path, out cache))
      {
        return cache.IsDownloaded;
      }
      else
      {
        // A path that was never requested, or has already been removed, counts as not downloaded
        // and logs an error.
        Debug.LogErrorFormat("#AssetBundle# cannot get download state: {0}", path);
        return false;
      }
    }


    /// <summary>
    /// Loads one asset of type T from the model's main bundle. Each of the three guard checks calls
    /// onFailed and ends the coroutine, and only the main bundle's cache entry is checked.
    /// </summary>
    protected override IEnumerator LoadAssetAsync<T>(DownloadModel downloadModel, Action<T> onLoad, Action onFailed)
    {
      var filePath = downloadModel.FilePath;
      var bundlePath = downloadModel.BundlePath;

      AssetBundleCache cache;
      if (!cacheDictionary.TryGetValue(bundlePath, out cache))
      {
        Debug.LogErrorFormat("#Asset # Cannnot load asset bundle: {0}", bundlePath);
        if (onFailed != null) onFailed();
        yield break;
      }

      if (!cache.IsDownloaded)
      {
        Debug.LogErrorFormat("#Asset# Cannnot load asset bundle by not downloaded: {0}", bundlePath);
        if (onFailed != null) onFailed();
        yield break;
      }

      // load main bundle
      var assetBundle = cache.AssetBundle;
      if (assetBundle == null)
      {
        Debug.LogErrorFormat("#Asset# Cannnot load asset bundle by assetBundle is null: {0}", bundlePath);
        if (onFailed != null) onFailed();
        yield break;
      }

      {
        var request = assetBundle.LoadAssetAsync<T>(filePath);

        // Polls once per frame until Unity's asynchronous load request finishes.
        while (!request.isDone)
        {
          yield return null;
        }

        T obj = request.asset as T;

        if (obj != null)
        {
          onLoad(obj);
        }
        else
        {
          // When the asset is not itself a T, for example when T is a component type and the asset
          // is a prefab, the component of type T on that GameObject goes to onLoad instead.
          var gameObj = request.asset as GameObject;
          if (gameObj != null)
          {
            var component = gameObj.GetComponent(typeof(T));
            if (component != null)
            {
              onLoad(component as T);
            }
            else
            {
              Debug.LogErrorFormat(@"#Asset# Cannot load asset bundle: {0}, {1}", bundlePath, filePath);
              if (onFailed != null) onFailed();
              yield break;
            }
          }
          else
          {
            Debug.LogErrorFormat(@"#Asset# Cannot load asset bundle: {0}, {1}", bundlePath, filePath);
            if (onFailed != null) onFailed();
            yield break;
          }
        }

        // Reached only after onLoad has been called.
        yield break;
      }
    }

    public override void ForceReleaseAllCache()
    {
      foreach (var pair in cacheDictionary)
      {
        // Every cache is force-released first. The dictionary is then cleared in one step, before
        // the base class does its own release.
        pair.Value.ForceRelease();
      }
      cacheDictionary.Clear();

      base.ForceReleaseAllCache();
    }

    public override void CleanCache()
    {
      // Clears Unity's built-in asset bundle cache, not cacheDictionary.
      Caching.CleanCache();
    }

    public override bool IsReady()
    {
      // Ready only when Unity's cache is both enabled and initialised.
      return Caching.enabled && Caching.ready;
    }

    public override void AddDownloadRequest(AssetBundleModel model)
    {
      this.RequestMainBundle(model);
    }

    public override bool IsDownloaded(AssetBundleModel model)
    {
      return IsDownloadCompleted(model);
    }

    public override void RemoveDownloadRequest(AssetBundleModel model)
    {
      var path = model.bundlePath;
      AssetBundleCache cache;
      if (cacheDictionary.TryGetValue(path, out cache))
      {
        // Only drops a reference; the entry leaves the dictionary through the callback registered
        // in RequestMainBundle.
        cache.RemoveRef();
      }
      else
      {
        Debug.LogErrorFormat("cannot remove cache: {0}", path);
      }
    }

    private void SetAssetBundle(string bundlePath, AssetBundle bundle)
    {
      AssetBundleCache cache;
      if (cacheDictionary.TryGetValue(bundlePath, out cache))
      {
        cache.SetAssetBundle(bundle);
      }
      else
      {
        Debug.LogErrorFormat("cannot set asset bundle: {0}", bundlePath);
        // A bundle with no matching entry is unloaded with false, which keeps any assets already
        // loaded from it.
        if (bundle != null) bundle.Unload(false);
      }
    }
  }
}
