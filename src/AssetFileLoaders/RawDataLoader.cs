/*
 * Downloads raw-data files through the shared AssetDownloadController and reads them back from
 * disk as byte arrays. A file counts as downloaded only when it exists under
 * RawDataDownloadTask.DownloadedDirPath and CurrentVersionList holds the same hash as the model's
 * md5. loadingCount rises for each queued download and each read in progress. It falls when a
 * download reports done or a read finishes, so IsLoading covers both.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace AssetFileLoaders
{
  using Models;

  public class RawDataLoader
  {
    AssetDownloadController downloadController;
    CurrentVersionList versionList;
    MonoBehaviour coroutineRunner;

    int loadingCount = 0;

    public bool IsLoading { get { return loadingCount > 0; } }

    public RawDataLoader(CurrentVersionList versionList, MonoBehaviour coroutineRunner)
    {
      this.downloadController = AssetDownloadController.Instance;
      this.versionList = versionList;
      this.coroutineRunner = coroutineRunner;
    }

    public void AddDownloadRequest(RawDataModel rawdataModel)
    {
      var downloadTask = new RawDataDownloadTask(rawdataModel, versionList, coroutineRunner);
      // Raised before the task is queued and lowered only in the onDownloaded handler.
      loadingCount++;
      downloadTask.onDownloaded += (abstTask) =>
      {
        loadingCount--;
      };
      downloadController.AddRequest(downloadTask);
    }

    public IEnumerator AddDownloadRequestAsync(RawDataModel rawdataModel)
    {
      // An already current file returns at once without queuing anything.
      if (IsDownloaded(rawdataModel)) yield break;

      this.AddDownloadRequest(rawdataModel);
      // Polls once per frame and ends only when the file exists with the current hash.
      while (!IsDownloaded(rawdataModel))
      {
        yield return null;
      }

      yield break;
    }

    public bool IsDownloaded(RawDataModel rawDataModel)
    {
      // DownloadedDirPath and rawDataPath are joined by plain concatenation, with no separator
      // added here.
      var path = RawDataDownloadTask.DownloadedDirPath + rawDataModel.rawDataPath;
      var isDownloadFileExists = File.Exists(path);
      return isDownloadFileExists && versionList.IsCurrentRawDataHash(rawDataModel.rawDataPath, rawDataModel.md5);
    }

    public IEnumerator LoadRawData(RawDataModel rawDataModel, Action<Elrezo.Option<byte[]>> onLoaded)
    {
      // When the file is not downloaded or is stale, onLoaded receives None and loadingCount is
      // left unchanged.
      if (!IsDownloaded(rawDataModel))
      {
        onLoaded.SafeCall(Elrezo.Option.None<byte[]>());
        yield break;
      }

      loadingCount++;

      byte[] data = null;
      var fs = File.OpenRead(RawDataDownloadTask.DownloadedDirPath + rawDataModel.rawDataPath);
      // The whole file is read into one array sized from the stream length cast to int.
      int fileSize = (int)fs.Length;
      data = new byte[fileSize];
      var result = fs.BeginRead(data, 0, fileSize, (ar) =>
      {
      }, rawDataModel);

      // Yields each frame until the asynchronous read completes, then ends the read and disposes
      // the stream before lowering the count.
      while (!result.IsCompleted)
      {
        yield return null;
      }

      fs.EndRead(result);
      fs.Dispose();

      loadingCount--;

      onLoaded.SafeCall(Elrezo.Option.Some(data));
      yield break;
    }
  }
}
