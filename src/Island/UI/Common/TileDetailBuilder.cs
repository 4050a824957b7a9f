/*
 * Builds the detail panel for one optional tile ID. Build instantiates title, single-image and
 * production-type child builders under their parents and passes each the same ID. It then looks up
 * the tile's data and fills the production quantity and time texts. Any child whose prefab is
 * unassigned is skipped. ShowParameterUpEffect recolours both texts and shows the up arrows.
 */
using System;
using Belretec.Common.Storage;
using Belretec.Common.UI.PartsBuilder;
using UnityEngine;
using UnityEngine.UI;

using Elrezo;

namespace Belretec.Island.UI.Common
{
    /// <summary>
    /// タイルIDから, タイル単体の詳細情報(名前, アイコン, タイプ, 生産力, リワード率)のUIを構成する
    /// </summary>
    public class TileDetailBuilder : BuilderBase<Option<long>>
    {
        /// <summary>
        /// タイル単独の画像 1
        /// </summary>
        [SerializeField]
        private RectTransform tileSingleImageParent = null;
        [SerializeField]
        private TileSingleImageBuilder tileSingleImagePrefab = null;

        /// <summary>
        /// 表題タイル
        /// </summary>
        [SerializeField]
        private RectTransform tileTitleParent = null;
        [SerializeField]
        private TileTitleBuilder tileTitlePrefab = null;

        /// <summary>
        /// 生産種別
        /// </summary>
        [SerializeField]
        private RectTransform tileProductionTypeParent = null;
        [SerializeField]
        private TileProductionTypeBuilder tileProductionTypePrefab = null;

        /// <summary>
        /// 生産力の表題
        /// </summary>
        [SerializeField]
        private RectTransform tileStockpileSillParent = null;
        [SerializeField]
        private TileInformationSillBuilder tileInformationSillPrefab = null;

        private TileInformationSillBuilder tileStockpileSill = null;

        /// <summary>
        /// 資源時間テキスト
        /// </summary>
        [SerializeField]
        private Text stockpileTimeText = null;

        /// <summary>
        /// 資源数量テキスト
        /// </summary>
        [SerializeField]
        private Text stockpileQuantityText = null;

        /// <summary>
        /// 生産力の上昇矢印
        /// </summary>
        [SerializeField]
        private Image stockpileTimeUpImage = null;

        /// <summary>
        /// 生産力の上昇矢印
        /// </summary>
        [SerializeField]
        private Image stockpileQuantityUpImage = null;

        public override void Build(Option<long> tileId)
        {
            SetTitle(tileId);
            SetTileImage(tileId);
            SetType(tileId);

            // FlatMap gives an empty option both when the ID is empty and when storage has no
            // entry for it. SetStockpile then blanks both texts.
            var tile = tileId.FlatMap(id => BaseStorage<TileStorage, TileData>.Instance.GetDataById(id));

            SetStockpile(tile);
        }
        private void SetTileImage(Option<long> tileId)
        {
            if (tileSingleImagePrefab == null) return;

            var tileSingleImageBuilder = Instantiate(tileSingleImagePrefab);
            tileSingleImageBuilder.transform.SetParent(tileSingleImageParent, false);

            tileSingleImageBuilder.Build(tileId);
        }
        private void SetTitle(Option<long> tileId)
        {
            if (tileTitlePrefab == null) return;
            
            var tileTitleBuilder = Instantiate(tileTitlePrefab);
            tileTitleBuilder.transform.SetParent(tileTitleParent, false);

            tileTitleBuilder.Build(tileId);
        }
        private void SetType(Option<long> tileId)
        {
            if (tileProductionTypePrefab == null) return;

            var tileProductionTypeBuilder = Instantiate(tileProductionTypePrefab);
            tileProductionTypeBuilder.transform.SetParent(tileProductionTypeParent, false);

            tileProductionTypeBuilder.Build(tileId);
        }

        private void SetStockpile(Option<TileData> tileOption)
        {
            // The sill is created only once and reused on later builds. Its title is set only at
            // creation, from the fixed label.
            if (tileStockpileSill == null && tileInformationSillPrefab != null){
                tileStockpileSill = Instantiate(tileInformationSillPrefab);
                tileStockpileSill.transform.SetParent(tileStockpileSillParent, false);
                tileStockpileSill.Init("生産力");
            }

            if (tileOption.IsEmpty){
                stockpileQuantityText.text = string.Empty;
                stockpileTimeText.text = string.Empty;
                return;
            }
            var tile = tileOption.Get();

            // With the standard numeric format "#,0", thousands are separated and there are no
            // decimals, so 12345 shows as 12,345. The text box is then resized to the text's
            // preferred width.
            stockpileQuantityText.text = StringExtension.Fmt("{0:#,0}", tile.maxStockpile);
            stockpileQuantityText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, stockpileQuantityText.preferredWidth);

            // secondsToProduceMax is read as seconds, so 5400 becomes a span of 1:30:00 before it
            // is turned into Japanese hour-or-minute text.
            var timeSpan = new TimeSpan(0, 0, tile.secondsToProduceMax);

            stockpileTimeText.text = Belretec.Common.TimeUtility.SpanToStringHourOrMinuteJapanese(timeSpan);
            stockpileTimeText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, stockpileTimeText.preferredWidth);
        }

        public void ShowParameterUpEffect()
        {
            // The shared coroutine runner applies the changes one frame after the call. Both texts
            // get the same parameter-up colour from the colour table, and both arrows are enabled
            // together.
            Belretec.Common.UI.CoroutineRunner.Instance.SafeDoOnNextFrame(() => {
                var textColor = Constants.TextColorConst.ColorDictinoary[Constants.TextColorEnum.ParameterUpWhiteBack].Color;
                stockpileTimeText.color = textColor;
                stockpileQuantityText.color = textColor;

                stockpileTimeUpImage.enabled = true;
                stockpileQuantityUpImage.enabled = true;
            });
        }
    }
}
