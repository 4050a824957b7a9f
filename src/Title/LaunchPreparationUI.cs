/*
 * A modal canvas for launch-time downloads: it lays out a tiled background, creates an
 * AssetsDownloader from a prefab and then lets the caller drive the download. Begin waits one
 * frame at a time until Start has created the downloader, then runs the caller's coroutine with
 * it. Unlike AssetsDownloadUIRoot, it reports the gauge as hidden, does nothing in
 * PostInitResources and returns false from OnSystemBack.
 */
using System;
using System.Collections;
using Belretec.Common;
using Belretec.Common.Download;
using Belretec.Common.UI;
using Belretec.Common.UI.Support;
using Belretec.Common.UI.UICanvas;
using UnityEngine;
using UnityEngine.SceneManagement;
using Belretec.Common.UI.Input;
using UnityEngine.UI;

using Elrezo;

namespace Belretec.Title
{
    public class LaunchPreparationUI : UICanvasBehaviour, IAssetDownloadUI
    {
        private static readonly string PrefabPath = "Prefabs/Title/LaunchPreparationUI";
        [SerializeField]
        protected CanvasGroup canvasGroup;
        [SerializeField]
        protected RectTransform backgroundTransform;
        [SerializeField]
        AssetsDownloader downloaderPrefab;
        [SerializeField]
        TilePatternBackground tilePatternBackgroundPrefab;
        AssetsDownloader downloader;
        bool isPrepared;

        public override bool IsModal
        {
            get { return true; }
        }

        public static LaunchPreparationUI Open(Scene scene)
        {
            return SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasByFullPath<LaunchPreparationUI>(PrefabPath);
        }

        public static LaunchPreparationUI OpenByPrefab(Scene scene, GameObject originalPrefab)
        {
            return SingletonMonoBehaviour<CanvasStack>.GetInstance(scene).OpenCanvasPrefab<LaunchPreparationUI>(originalPrefab);
        }

        protected virtual void Start()
        {
            var bg = CommonUIInstantiater.CardUIBackgroundUsingPrefab(tilePatternBackgroundPrefab, backgroundTransform);
            CreateDownloader(downloaderPrefab);
            isPrepared = true;
        }

        /// <summary>
        /// The download function decides the whole sequence. Its returned enumerator runs as a
        /// coroutine on this component, so it stops if this canvas is destroyed or deactivated.
        /// </summary>
        public IEnumerator Begin(Func<AssetsDownloader, IEnumerator> download)
        {
            while (!isPrepared)
            {
                yield return null;
            }
            yield return StartCoroutine(download.SafeCall(downloader));
        }

        void CreateDownloader(AssetsDownloader origin)
        {
            // The null check keeps a single downloader per canvas even if CreateDownloader runs
            // again.
            if (downloader == null)
            {
                downloader = Instantiate(origin);
                downloader.transform.SetParent(transform, false);
                downloader.Init(this);
            }
        }

        public void PostInitResources()
        {
        }

        public bool IsGaugeVisible
        {
            get { return false; }
        }

        override public bool OnSystemBack()
        {
            return false;
        }
    }
}
