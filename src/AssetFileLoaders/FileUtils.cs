/*
 * Coroutine helper that writes a byte array to a file in steps spread over frames.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace AssetFileLoaders
{
  public class FileUtils
  {
    public FileUtils() { }

    /// <summary>
    /// Creates the parent directory, then creates or overwrites the file and yields each frame
    /// until the write completes. If EndWrite throws, the partial file is deleted and onFailed
    /// runs; otherwise onSucces runs. Both callbacks run from the finally block after the stream is
    /// disposed.
    /// </summary>
    public static IEnumerator WirteBytesAsync(string path, byte[] data, Action onSucces, Action onFailed)
    {
      var dir = Path.GetDirectoryName(path);
      if (!string.IsNullOrEmpty(dir))
      {
        Directory.CreateDirectory(dir);
      }
      var fs = new FileStream(path, FileMode.Create);
      bool isFailed = false;
      try
      {
        var result = fs.BeginWrite(data, 0, data.Length, (ar) => { }, null);
        while (!result.IsCompleted)
        {
          yield return null;
        }

        try
        {
          fs.EndWrite(result);
        }
        catch (Exception)
        {
          isFailed = true;
        }
      }
      finally
      {
        fs.Dispose();
        fs = null;

        if (isFailed)
        {
          Debug.LogErrorFormat("#FileAccess# Write Error: {0}", path);
          if (File.Exists(path))
          {
            File.Delete(path);
          }
          onFailed.SafeCall();
        }
        else
        {
          Debug.LogFormat("#FileAccess# End Write: {0}", path);
          onSucces.SafeCall();
        }
      }
    }
  }
}
