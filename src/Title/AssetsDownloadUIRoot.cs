/*
 * Hosts the asset download screen: it lays out a tiled background, loads either text tips or
 * graphic tips, creates the AssetsDownloader and starts its download on request. InitWithTips or
 * InitWithGraphicTips must run before Start, because Start picks which tips to load from whichever
 * panel is active. Start sets isPrepared last. Begin waits on that flag frame by frame before
 * handing control to the downloader's BeginDownload, so a caller may start Begin before Start has
 * run.
 */
using System.Collections;
using Belretec.Common;
using UnityEngine;
using Belretec.Common.Download;
using Belretec.Common.Storage;
using Belretec.Common.Storage.Local;
using Belretec.Common.UI;

using Elrezo;
using Belretec.Common.Enum;

namespace Belretec.Title
{
    public class AssetsDownloadUIRoot : SingletonMonoBehaviour<AssetsDownloadUIRoot>, IAssetDownloadUI, IAutoCreate
    {
        [SerializeField]
        RectTransform backgroundTransform;
        [SerializeField]
        RectTransform tipsTransform;
        [SerializeField]
        RectTransform bookTransform;
        [SerializeField]
        TipsViewInstantiater tipsViewInstantiater;
        [SerializeField]
        GraphicTipsViewInstantiater graphicTipsViewInstantiater;
        [SerializeField]
        AssetsDownloader downloaderPrefab;
        [SerializeField]
        TilePatternBackground tilePatternBackgroundPrefab;
        bool isPrepared = false;
        private GraphicTipsType graphicTipsType;
        AssetsDownloader downloader;

        public bool IsPrepared
        {
            get { return isPrepared; }
        }

        public AssetsDownloader Downloader
        {
            get { return downloader; }
            // Assigning a downloader reparents it under this object and initializes it with this
            // UI. CreateDownloader later finds the field set and does not instantiate the prefab.
            set
            {
                downloader = value;
                downloader.transform.SetParent(transform, false);
                downloader.Init(this);
            }
        }

        public void InitWithTips()
        {
            tipsTransform.gameObject.SetActive(true);
            bookTransform.gameObject.SetActive(false);
        }

        public void InitWithGraphicTips(GraphicTipsType graphicTipsType = GraphicTipsType.All)
        {
            tipsTransform.gameObject.SetActive(false);
            bookTransform.gameObject.SetActive(true);
            // Stored for Start, which passes it to the graphic tips loader.
            this.graphicTipsType = graphicTipsType;
        }

        protected virtual void Start()
        {
            var bg = CommonUIInstantiater.CardUIBackgroundUsingPrefab(tilePatternBackgroundPrefab, backgroundTransform);
            if (tipsTransform.gameObject.activeSelf)
            {
                tipsViewInstantiater.Load();
            }
            if (bookTransform.gameObject.activeSelf)
            {
                graphicTipsViewInstantiater.Load(graphicTipsType);
            }
            CreateDownloader(downloaderPrefab);
            isPrepared = true;
        }

        public IEnumerator Begin()
        {
            while (!isPrepared)
            {
                yield return null;
            }
            yield return downloader.BeginDownload();
        }

        void CreateDownloader(AssetsDownloader origin)
        {
            // Builds from the prefab only when no downloader was assigned through the Downloader
            // property beforehand.
            if (downloader == null)
            {
                downloader = Instantiate(origin);
                downloader.transform.SetParent(transform, false);
                downloader.Init(this);
            }
        }

        public void PostInitResources()
        {
            // Lazy tip loading runs only when no save storage exists yet and a tips view was
            // loaded.
            var noSaveData = !StorageRoot.IsStorageExists();
            if (noSaveData && tipsViewInstantiater.View != null)
            {
                tipsViewInstantiater.LazyLoad();
            }
        }

        public bool IsGaugeVisible
        {
            get { return true; }
        }
    }
}
