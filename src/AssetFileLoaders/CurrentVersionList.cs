/*
 * Records the hash of each downloaded asset bundle and raw-data file in a SQLite file under the
 * resource directory, with one table for each kind. A read checks a static dictionary first and
 * falls back to a query. A write updates both the row and the dictionary, and the dictionaries are
 * shared by every instance. The database is opened on first use of Database, which also calls
 * CreateTable for both models. Close and CleanTable replace the dictionaries, so later lookups do
 * not return hashes cached before the call.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Elrezo;
using Elrezo.FileIO;
using Elrezo.Sqlite;

namespace AssetFileLoaders
{
  using Models;

  public class CurrentVersionList
  {
    DB dbForVersion;

    /// <summary>
    /// Static, so a hash cached by one instance is seen by all. A path that had no row is never
    /// cached, so it is queried again on every call.
    /// </summary>
    static Dictionary<string, string> downloadedAssetHashCache = new Dictionary<string, string>();
    static Dictionary<string, string> downloadedRawdataHashCache = new Dictionary<string, string>();

    static string VersionSqlitePath
    {
      get
      {
        return Dir.ResourceDir.GetAbsolutePath("CurrentAssetBundleVersion.sqlite");
      }
    }

    public DB Database
    {
      get
      {
        if (dbForVersion != null) return dbForVersion;

        this.dbForVersion = new DB(VersionSqlitePath);
        this.dbForVersion.GetOperation<DownloadedAssetVersionModel>().CreateTable();
        this.dbForVersion.GetOperation<DownloadedRawDataVersionModel>().CreateTable();
        return this.dbForVersion;
      }
    }

    public CurrentVersionList() { }

    public string GetDownloadedHash(string targetPath)
    {
      string hash = null;
      if (!downloadedAssetHashCache.TryGetValue(targetPath, out hash))
      {
        var assetDBOp = this.Database.GetOperation<DownloadedAssetVersionModel>();
        // Single quotes are doubled so that a path such as a'b becomes a''b inside the quoted SQL
        // literal.
        var escapedPath = targetPath.Replace("'", "''");
        var models = assetDBOp.Select($"SELECT * FROM DownloadedAssetVersionModel WHERE bundlePath='{escapedPath}'");
        if (models.IsNullOrEmpty()) return null;
        // Only the first row is read; bundlePath is the model's primary key, so one row per path
        // is expected.
        hash = models[0].bundleHash;

        downloadedAssetHashCache.Add(targetPath, hash);
      }

      return hash;
    }

    public bool IsCurrentHash(string targetPath, string targetHash)
    {
      var hash = this.GetDownloadedHash(targetPath);
      // A path with no stored hash is never current, even when targetHash is null as well.
      return hash != null && hash == targetHash;
    }

    public void SetDownloadedHash(string targetPath, string hash)
    {
      var assetDBOp = this.Database.GetOperation<DownloadedAssetVersionModel>();
      assetDBOp.UpdateOrInsert(new DownloadedAssetVersionModel(targetPath, hash));

      // Indexer assignment rather than Add, so overwriting a path that is already cached does not
      // throw.
      downloadedAssetHashCache[targetPath] = hash;
    }

    public string GetDownloadedRawDataHash(string targetPath)
    {
      string hash = null;
      if (!downloadedRawdataHashCache.TryGetValue(targetPath, out hash))
      {
        var rawDataDBOp = this.Database.GetOperation<DownloadedRawDataVersionModel>();
        var escapedPath = targetPath.Replace("'", "''");
        // Same quoting as the asset query, but against the raw-data table and its rawDataPath
        // column.
        var models = rawDataDBOp.Select($"SELECT * FROM DownloadedRawDataVersionModel WHERE rawDataPath='{escapedPath}'");
        if (models.IsNullOrEmpty()) return null;
        hash = models[0].rawDataHash;
        downloadedRawdataHashCache.Add(targetPath, hash);
      }

      return hash;
    }

    public bool IsCurrentRawDataHash(string targetPath, string targetHash)
    {
      var hash = this.GetDownloadedRawDataHash(targetPath);
      return hash != null && hash == targetHash;
    }

    public void SetDownLoadedRawDataHash(string targetPath, string hash)
    {
      var rawDataDBOp = this.Database.GetOperation<DownloadedRawDataVersionModel>();
      rawDataDBOp.UpdateOrInsert(new DownloadedRawDataVersionModel(targetPath, hash));
      downloadedRawdataHashCache[targetPath] = hash;
    }

    public void Close()
    {
      this.Database.Close();
      // Fresh dictionaries mean the next lookups go to the database instead of returning hashes
      // cached before closing.
      downloadedAssetHashCache = new Dictionary<string, string>();
      downloadedRawdataHashCache = new Dictionary<string, string>();
    }

    /// <summary>
    /// Drops and recreates both tables, removing every stored hash, and resets the matching
    /// dictionary each time so a removed hash is not returned from memory.
    /// </summary>
    public void CleanTable()
    {
      {
        var assetDBOp = this.Database.GetOperation<DownloadedAssetVersionModel>();
        assetDBOp.DropTable();
        assetDBOp.CreateTable();
        downloadedAssetHashCache = new Dictionary<string, string>();
      }

      {
        var rawDataDBOp = this.Database.GetOperation<DownloadedRawDataVersionModel>();
        rawDataDBOp.DropTable();
        rawDataDBOp.CreateTable();
        downloadedRawdataHashCache = new Dictionary<string, string>();
      }
    }
  }
}
