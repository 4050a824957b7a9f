/*
 * Tests the preload asset check and bundle loading against a local test server and sqlite files in
 * the resource directory. Each test first loads the engine singletons; ClearLists then closes the
 * download manager's two lists and deletes their databases, so every check begins from files the
 * test controls. The first test writes both databases itself and serves their own MD5s as
 * versions, so only per-bundle hashes decide what is needed. The second leaves no databases, so
 * the check must fetch them and stops at the error handler. The third gives AssetBundleLoader a
 * task that yields no bundle and expects the failure callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using AssetFileLoaders;
using AssetFileLoaders.Models;
using Belretec.Common.Download;
using Belretec.Network;
using Belretec.Network.API;
using Elrezo.FileIO;
using Elrezo.Migrate;
using Elrezo.Sqlite;
using UnityEngine;
using Xunit;

namespace Game.Tests.Title
{
    /// <summary>
    /// xUnit runs tests in one collection one after another, so these tests do not race on the
    /// shared singletons and database files.
    /// </summary>
    [Collection("Engine")]
    public class AssetsDownloadCheckTests
    {
        private class DownloadErrorHandler : SimpleAPIErrorHandler, IAPIErrorHandler
        {
            /// <summary>
            /// Set only by OnAssetDownloadError; the second test waits on this because the check's
            /// own callback never fires on that path.
            /// </summary>
            public bool HasFailed;

            /// <summary>
            /// Listing IAPIErrorHandler again makes this explicit member answer calls made through
            /// the interface, in place of any mapping the base class has.
            /// </summary>
            void IAPIErrorHandler.OnAssetDownloadError() => HasFailed = true;
        }

        /// <summary>
        /// A download that finishes at once, as the engine's does, and hands over no bundle.
        /// </summary>
        private class NoBundleTask : AbstractAssetBundleDownloadTask
        {
            public NoBundleTask(AssetBundleModel model)
            {
                downloadingPath = model.bundlePath;
                // The URL is never fetched: FireDownload completes at once without touching it.
                downloadingURL = "test://" + model.bundlePath;
            }

            public override bool IsDownloading => false;

            /// <summary>
            /// Reporting completion inside FireDownload lets the loader move on to GetAssetBundle
            /// in the same step.
            /// </summary>
            public override void FireDownload() => Downloaded();

            public override void SetRetry() { }

            /// <summary>
            /// A null bundle is what the third test expects the loader to turn into a failure for
            /// "broken".
            /// </summary>
            public override AssetBundle GetAssetBundle() => null;
        }

        private static readonly string BundlePath = Dir.ResourceDir.GetAbsolutePath("Bundle.sqlite");
        private static readonly string RawDataPath = Dir.ResourceDir.GetAbsolutePath("RawData.sqlite");

        /// <summary>
        /// Closes the lists of the download manager and takes their databases away.
        /// </summary>
        private static AssetDownloadManager ClearLists()
        {
            EngineScenes.LoadSingletons();
            var manager = AssetDownloadManager.Instance;
            manager.AssetBundleList.CloseDB();
            manager.RawDataList.CloseDB();
            // The lists are closed first so the files are released before deletion; File.Delete
            // does nothing when a file is absent.
            File.Delete(BundlePath);
            File.Delete(RawDataPath);
            return manager;
        }

        private static string Md5(string path)
        {
            // Lowercase hex of the whole file's MD5, 32 characters, the same form as the versions
            // in the second test.
            return Convert.ToHexString(MD5.HashData(File.ReadAllBytes(path))).ToLower();
        }

        private static string Versions(string bundle, string rawData)
        {
            // The body served for version_all, giving one version each to "bundle" and "rawdata".
            return "{\"resourceVersions\":[{\"resourceName\":\"bundle\",\"version\":\"" + bundle + "\"},"
                + "{\"resourceName\":\"rawdata\",\"version\":\"" + rawData + "\"}]}";
        }

        [Fact]
        public void TheCheckSkipsCurrentDatabasesAndFindsTheBundleThatIsNotCurrent()
        {
            // TitleSceneFacade.AssetsDownloadOnLaunch checks the preload assets. Two preload
            // bundles, one downloaded at its hash, the other at an older one.
            var manager = ClearLists();
            var bundles = new DB(BundlePath);
            new AutoTable(bundles).AutoCreate<AssetBundleModel>();
            new AutoTable(bundles).AutoCreate<PreloadAssetBundleModel>();
            var current = new AssetBundleModel("current", 1, 2, 3, 4);
            bundles.GetOperation<AssetBundleModel>().Insert(current);
            bundles.GetOperation<AssetBundleModel>().Insert(new AssetBundleModel("stale", 5, 6, 7, 8));
            bundles.GetOperation<PreloadAssetBundleModel>().Insert(new PreloadAssetBundleModel("current"));
            bundles.GetOperation<PreloadAssetBundleModel>().Insert(new PreloadAssetBundleModel("stale"));
            bundles.Close();
            var rawData = new DB(RawDataPath);
            new AutoTable(rawData).AutoCreate<RawDataModel>();
            new AutoTable(rawData).AutoCreate<PreloadRawDataModel>();
            rawData.Close();
            var versions = new CurrentVersionList();
            versions.SetDownloadedHash("current", current.GetHash128().ToMd5String());
            // The recorded hash comes from values 9,9,9,9 while the table holds 5,6,7,8, so
            // "stale" no longer matches.
            versions.SetDownloadedHash("stale", new AssetBundleModel("stale", 9, 9, 9, 9).GetHash128().ToMd5String());
            using var server = TestServer.Start();
            // Serving each file's own MD5 makes both databases look current, so no database fetch
            // is attempted.
            server.Answers["/api/resource/version_all"] = Versions(Md5(BundlePath), Md5(RawDataPath));

            bool? isCompleted = null;
            var checker = new GameObject("checker").AddComponent<AssetsDownloadChecker>();
            checker.StartCoroutine(checker.CheckPreload(ret => isCompleted = ret));
            EngineScenes.RunUntil(() => isCompleted.HasValue);

            // Both databases are at the server's version, so nothing is fetched (a fetch would fail
            // here and the check would not answer).
            Assert.Equal(new[] { "/api/resource/version_all/2" }, server.Asked);
            // The callback answers false while "stale" still has to be downloaded.
            Assert.False(isCompleted);
            // Only preload bundles whose recorded hash differs from their model are returned,
            // which leaves just "stale".
            var needed = manager.AssetBundleList.GetNecessaryAssets(DownloadTiming.Preload, manager.hasLatestVersion);
            Assert.Equal(new[] { "stale" }, needed.Select(model => model.bundlePath));
        }

        [Fact]
        public void ACheckWithNoDatabasesFetchesThemBeforeReadingAList()
        {
            ClearLists();
            using var server = TestServer.Start();
            server.Answers["/api/resource/version_all"] = Versions("0123456789abcdef0123456789abcdef", "fedcba9876543210fedcba9876543210");
            var handler = new DownloadErrorHandler();
            NetworkMaster.Instance.APIErrorHandler = handler;

            bool? isCompleted = null;
            var checker = new GameObject("checker").AddComponent<AssetsDownloadChecker>();
            checker.StartCoroutine(checker.CheckPreload(ret => isCompleted = ret));
            // This waits on the handler rather than isCompleted, because the failed fetch never
            // completes the check.
            EngineScenes.RunUntil(() => handler.HasFailed);

            // The resource host cannot be reached here, so Bundle.sqlite cannot be fetched: the
            // error handler is told and no list is opened.
            Assert.Equal(new[] { "/api/resource/version_all/2" }, server.Asked);
            Assert.True(handler.HasFailed);
            Assert.Null(isCompleted);
            // The failed fetch leaves no Bundle.sqlite behind.
            Assert.False(File.Exists(BundlePath));
        }

        [Fact]
        public void ABundleWhoseDownloadGivesNoBundleFailsTheLoad()
        {
            EngineScenes.LoadSingletons();
            // The controller starts this test with its requests reset.
            AssetDownloadController.Instance.ResetRequests();
            // The factory replaces the real download task for every bundle this loader fetches.
            var loader = new AssetBundleLoader(model => new NoBundleTask(model));
            var download = new DownloadModel(new AssetBundleModel("broken", 1, 2, 3, 4), "broken/asset", new List<AssetBundleModel>());

            string failedPath = null;
            loader.Load<GameObject>(AssetDownloadManager.Instance, download, _ => { }, path => failedPath = path);
            EngineScenes.RunUntil(() => failedPath != null);

            // The failure reports the bundle path, not the asset path "broken/asset".
            Assert.Equal("broken", failedPath);
            Assert.False(loader.IsLoading);
        }
    }
}
