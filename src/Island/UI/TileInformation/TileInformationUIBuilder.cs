/*
 * Fills a tile information window for the tile identified by root.OwnedTileId, reading the tile
 * from ClientTileRepository. Build is the entry point: it creates the window, instantiates the
 * title, image and production-type prefabs under their parents, and sets the lock state, stockpile
 * figures, explanation and caller message. After that, Update refreshes the stockpile display once
 * per interval while the canvas is open. A repository change event refreshes only the lock
 * controls. A missing tile gives empty Options, which leave the texts blank instead of failing.
 */
using Belretec.Common;
using Belretec.Common.Storage;
using Belretec.Common.UI;
using Belretec.Island.UI.Common;
using System;
using System.Collections.Generic;
using Elrezo;
using UnityEngine;
using UnityEngine.UI;

namespace Belretec.Island.UI.TileInformation
{
    public class TileInformationUIBuilder : MonoBehaviour
    {
        /// <summary>
        /// Header text passed to the stockpile sill once, when SetStockpile first creates it.
        /// </summary>
        private const string StockpileHeadText = "生産力";

        /// <summary>
        /// Seconds between stockpile refreshes in Update.
        /// </summary>
        private const float intervalSeconds = 1f;

        [SerializeField] private RectTransform windowRectTransform;

        [SerializeField] private RectTransform tileSingleImageParent = null;
        [SerializeField] private TileSingleImageBuilder tileSingleImagePrefab = null;

        [SerializeField] private RectTransform tileTitleParent = null;
        [SerializeField] private TileTitleBuilder tileTitlePrefab = null;

        [SerializeField] private Toggle lockToggle = null;
        [SerializeField] private LockButton lockButton = null;

        [SerializeField] private RectTransform tileProductionTypeParent = null;
        [SerializeField] private TileProductionTypeBuilder tileProductionTypePrefab = null;

        [SerializeField] private RectTransform tileStockpileSillParent = null;
        [SerializeField] private TileInformationSillBuilder tileInformationSillPrefab = null;
        /// <summary>
        /// Created lazily by SetStockpile and then reused, so repeated refreshes from Build and
        /// Update add only one sill.
        /// </summary>
        private TileInformationSillBuilder tileStockpileSill = null;

        [SerializeField] private Text stockpileTimeText = null;
        [SerializeField] private Text stockpileQuantityText = null;
        [SerializeField] private Text maxStockpileQuantityText = null;
        [SerializeField] private Belretec.Common.UI.Gauge stockpileGauge = null;

        [SerializeField] private Text explanationText = null;

        [SerializeField] private GameObject messageObject = null;
        [SerializeField] private Text messageText = null;

        [SerializeField] private TileInformationUIRoot root = null;

        /// <summary>
        /// Time.time at or after which Update does its next refresh; starting at 0 makes the first
        /// frame refresh.
        /// </summary>
        private float nextCheckingTimeSeconds = 0;

        private void Update()
        {
            float unityTimeSeconds = Time.time;

            // Throttle example: at Time.time 10.3 with the next check at 10.0, the refresh runs
            // and the next check becomes 11.3, so frames before 11.3 return here.
            if (unityTimeSeconds < nextCheckingTimeSeconds)
            {
                return;
            }
            nextCheckingTimeSeconds = unityTimeSeconds + intervalSeconds;

            // When the canvas is not open, the next check is set to a very large value so that
            // following frames take the early return without reading the repository.
            if (!root.UICanvas.canvasSwitch.IsOpenState())
            {
                nextCheckingTimeSeconds = 1.7014117e+38f;
                return;
            }

            // The tile is fetched again on each tick because the current stockpile depends on the
            // current time, not only on the stored tile.
            Option<ClientTile> clientTileOption = ClientTileRepository.Instance.Get(root.OwnedTileId);
            SetStockpile(clientTileOption);
        }

        private void Start()
        {
            Debug.LogWarning("### Add OnClientTilesChanged - " + this.GetType().Name);
            ClientTileRepository.Instance.ClientTilesChanged += OnClientTilesChanged;
        }

        public void Build(Action onClose)
        {
            CreateWindow(onClose);

            Option<ClientTile> clientTileOption = ClientTileRepository.Instance.Get(root.OwnedTileId);
            // The tile id and the TileData come from the same option, so if the repository has no
            // tile, every part receives an empty option.
            Option<long> tileId = clientTileOption.Map((ClientTile clientTile) => clientTile.TileId);

            SetTitle(tileId);
            SetTileImage(tileId);
            SetType(tileId);
            Option<TileData> tileDataOption = clientTileOption.FlatMap((ClientTile clientTile) => clientTile.TileData);

            SetLock(clientTileOption);
            SetStockpile(clientTileOption);
            SetExplanation(tileDataOption);
            SetMessage();
        }

        private void OnDestroy()
        {
            if (ClientTileRepository.Instance != null)
            {
                ClientTileRepository.Instance.ClientTilesChanged -= OnClientTilesChanged;
            }
        }

        /// <summary>
        /// Only the lock controls follow repository changes, and only for this window's tile;
        /// stockpile figures rely on the Update timer.
        /// </summary>
        private void OnClientTilesChanged(HashSet<long> changedClientTileIds)
        {
            Debug.LogWarning("### Start OnClientTilesChanged - " + this.GetType().Name);

            if (changedClientTileIds.Contains(root.OwnedTileId))
            {
                SetLock(ClientTileRepository.Instance.Get(root.OwnedTileId));
            }
        }

        private void CreateWindow(Action onClose)
        {
            Window window = WindowInstantiater.CreateWindow(
                windowRectTransform: windowRectTransform,
                onClose: onClose,
                title: root.Caller.Title);

            window.ShowBottomBar(true);
        }

        private void SetTileImage(Option<long> tileId)
        {
            // The prefab slot is optional, and an unassigned slot skips this part without error;
            // SetTitle and SetType do the same.
            if (tileSingleImagePrefab == null)
            {
                return;
            }

            var tileSingleImage = Instantiate(tileSingleImagePrefab);
            tileSingleImage.transform.SetParent(tileSingleImageParent, false);

            tileSingleImage.Build(
                tileId: tileId);
        }

        private void SetTitle(Option<long> tileId)
        {
            if (tileTitlePrefab == null)
            {
                return;
            }

            var tileTitle = Instantiate(tileTitlePrefab);
            tileTitle.transform.SetParent(tileTitleParent, false);

            tileTitle.Build(tileId: tileId);
        }

        private void SetType(Option<long> tileId)
        {
            if (tileProductionTypePrefab == null)
            {
                return;
            }

            var tileProductionType = Instantiate(tileProductionTypePrefab);
            tileProductionType.transform.SetParent(tileProductionTypeParent, false);

            tileProductionType.Build(tileId: tileId);
        }

        private void SetLock(Option<ClientTile> clientTileOption)
        {
            // A missing tile is shown as unlocked.
            bool isLocked = clientTileOption
                .Map((ClientTile clientTile) => clientTile.IsLocked)
                .GetOrElse(false);

            // The toggle and the button are both set from the same value so they agree.
            lockToggle.isOn = isLocked;
            lockButton.Init(isLocked);
        }

        private void SetStockpile(Option<ClientTile> clientTileOption)
        {
            if (tileStockpileSill == null && tileInformationSillPrefab != null)
            {
                tileStockpileSill = Instantiate(tileInformationSillPrefab);
                tileStockpileSill.transform.SetParent(tileStockpileSillParent, false);

                tileStockpileSill.Init(StockpileHeadText);
            }

            // With no tile, the three texts are cleared and the method returns before the gauge is
            // touched, so the gauge keeps its last value.
            if (clientTileOption.IsEmpty)
            {
                maxStockpileQuantityText.text = string.Empty;
                stockpileQuantityText.text = string.Empty;
                stockpileTimeText.text = string.Empty;
                return;
            }

            ClientTile clientTile = clientTileOption.Get();
            var stockpileResult = IslandUtility.GetStockpileResult(
                clientTile: clientTile,
                currentTime: TimeUtility.GetNowWithoutMillseconds());

            // The "#,0" format groups thousands and drops decimals, e.g. 1234567 shows as
            // "1,234,567".
            stockpileQuantityText.text = $"{stockpileResult.currentStockpile:#,0}";
            maxStockpileQuantityText.text = $"{stockpileResult.maxStockpile:#,0}";

            // Gauge fill is produced time over the maximum time to produce, e.g. 1800 of 3600
            // seconds gives a half-full gauge.
            stockpileGauge.SetCurrent(
                num: stockpileResult.currentProducedTime,
                denom: stockpileResult.maxTimeToProduce);

            // The seconds become a TimeSpan for the formatter, e.g. 3725 seconds gives 1 hour, 2
            // minutes and 5 seconds.
            var timeSpan = new System.TimeSpan(
                hours: 0,
                minutes: 0,
                seconds: stockpileResult.secondsToProduceFromCurrentToMax);

            // The remaining-time text is shown only while the stockpile is below its maximum; at
            // or above it, the full message is shown instead.
            stockpileTimeText.text = (stockpileResult.currentStockpile < stockpileResult.maxStockpile)
                ? $"あと{TimeUtility.SpanToStringHMMJapanese(timeSpan)}で満タン"
                : $"この島は満タンです";
        }

        private void SetExplanation(Option<TileData> tileDataOption)
        {
            // An empty TileData option leaves the explanation blank.
            explanationText.text = tileDataOption.Map((TileData tile) =>
            {
                var timeSpan = new System.TimeSpan(
                    0, 0, tile.secondsToProduceMax);

                string interval = TimeUtility.SpanToStringHourOrMinuteJapanese(timeSpan);
                string maxStockpile = $"{tile.maxStockpile:#,0}";
                // The explanation template receives the formatted production interval and then the
                // formatted maximum stockpile, in that order.
                return tile.explanation.Fmt(interval, maxStockpile);
            }).GetOrElse(string.Empty);
        }

        private void SetMessage()
        {
            // Visibility and text both come from Caller; the text is set even when the message
            // object is hidden.
            messageObject.SetActive(root.Caller.ShowsMessage);
            messageText.text = root.Caller.Message;
        }
    }
}
