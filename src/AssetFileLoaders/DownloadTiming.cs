/*
 * Names the download groups and maps each one to the SQLite table names for its asset bundle list
 * and its raw-data list.
 */
namespace AssetFileLoaders
{
  public enum DownloadTiming
  {
    All,
    Preload,
    Tutorial
  }

  public static class DownloadTimingExtension
  {
    public static string GetAssetBundleTableName(this DownloadTiming own)
    {
      switch (own)
      {
        case DownloadTiming.All:
          return "AssetBundleModel";
        case DownloadTiming.Preload:
          return "PreloadAssetBundleModel";
        case DownloadTiming.Tutorial:
          return "TutorialAssetBundleModel";
      }

      // Reached only for a value outside the three named members, such as (DownloadTiming)5, which
      // gives an empty table name.
      return string.Empty;
    }

    public static string GetRawDataTableName(this DownloadTiming own)
    {
      switch (own)
      {
        case DownloadTiming.All:
          return "RawDataModel";
        case DownloadTiming.Preload:
          return "PreloadRawDataModel";
        case DownloadTiming.Tutorial:
          return "TutorialRawDataModel";
      }

      return string.Empty;
    }
  }
}
